// Stand-in for the host application: names of the data the total station tasks pass in their args.
namespace Brimeto.SCS900.Framework.Workflow
{
    public static class TsTaskNames
    {
        public const string FxlAttribute = "TsTaskNames.FxlAttribute";
    }
}
