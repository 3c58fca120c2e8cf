/*
 * Provides two demo routine view models. Each is built by parsing a fixed routine script as an RW6
 * sequence through a new Facade. The two scripts differ only in a few time values. Every property
 * read parses the text again and returns a new, independent instance.
 */
namespace CcControl.ViewModel
{
    class SampleData
    {
        public static CcRoutineVM DemoData
        {
            get
            {
                var routine1 =
@"A1Atom, 25, 0.0
#test comment
A1Fluid, 0, 0.0
#A1con does not exist so use signal 2 on A1
A1:2, 0, 0.0
A1Air, 0, 0.0
A1Fluid, 100, 1.0
A1Air, 100, 0.5
A1Fluid, 0, 0.0
A1Air, 0, 0.5
A1Fluid, 0.5, 0.0
A1Fluid, 0, 0.5
A1Atom, 0, 2.0
A1:2, 1, 0.0
";
                var facade = new Facade();
                var result = facade.ParseRoutineText(routine1, ccSequenceType.RW6);

                return new CcRoutineVM(result);
            }
        }

        public static CcRoutineVM DemoData2
        {
            get
            {
                var routine1 =
@"A1Atom, 25, 0.0
#test comment
A1Fluid, 0, 0.0
#A1con does not exist so use signal 2 on A1
A1:2, 0, 0.0
A1Air, 0, 0.0
A1Fluid, 100, 1.5
A1Air, 100, 0.5
A1Fluid, 0, 0.0
A1Air, 0, 0.6
A1Fluid, 0.5, 0.0
A1Fluid, 0, 0.5
A1Atom, 0, 2.0
A1:2, 1, 0.0
";
                var facade = new Facade();
                var result = facade.ParseRoutineText(routine1, ccSequenceType.RW6);

                return new CcRoutineVM(result);
            }
        }
    }
}
