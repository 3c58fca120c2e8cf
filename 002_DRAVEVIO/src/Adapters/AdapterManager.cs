/*
 * Init only forwards to UasAdapter.Init; nothing else initialises here.
 */
namespace Adapters
{
  internal abstract class AdapterManager : Adapter
  {
    // Constructors etc.
    private AdapterManager()
    {
    }

    // Methods
    public static void Init()
    {
      UasAdapter.Init();
    }
  }
}
