/*
 * Base for scene components: it holds the scene plus the selected, visible and name state. It
 * supplies do-nothing defaults for update, initialize, hit testing and tooltips, so subclasses
 * only have to implement Draw.
 */
using Microsoft.Xna.Framework;

namespace DRAVEVIO.Robotics.Paint.RobView.SFE_Scene
{
	public abstract class DrawableComponent : I3DComponent
	{
	  /// <summary>
	  /// False until set, so a new component starts out not visible.
	  /// </summary>
	  private bool _visible;
	  private IScene _scene;
	  private bool _selected;

	  private string _name = "";

	  public DrawableComponent(IScene scene)
	  {
	    _scene = scene;
	  }

	  public bool Selected
	  {
	    get { return this._selected; }
	    set { this._selected = value; }
	  }

	  protected IScene Scene
	  {
	    get { return this._scene; }
	  }

	  public virtual Vector3 Position { get; set; }

	  public bool Visible
	  {
	    get { return this._visible; }
	    set { this._visible = value; }
	  }

	  public string Name
	  {
	    get { return this._name; }
	    set { this._name = value; }
	  }

	  public virtual float? Intersect(Ray ray)
	  {
	    // Null means no hit; components that can be picked override this.
	    return null;
	  }

	  public virtual void Update()
	  {
	  }

	  public void Initialize()
	  {
	  }

	  public abstract void Draw();

	  public virtual string GetToolTip(Vector2 mousePosition)
	  {
	    return string.Empty;
	  }
	}
}
