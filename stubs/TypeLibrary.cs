// Stand-in for the image-forensics host's TypeLibrary: only the chart type that RSDClass keeps a list of.
namespace TypeLibrary
{
    public class TypeDefine
    {
        public class retChart
        {
        }
    }
}
