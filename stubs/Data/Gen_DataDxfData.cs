// Stand-in for the host application: members of Brimeto.SCS900.Data.DxfData that the feature set calls.
namespace Brimeto.SCS900.Data.DxfData
{
    public partial class CreateArcModel
    {
        public bool InverseArcSelection()
        {
            return default;
        }
        public bool InverseCenterPoint()
        {
            return default;
        }
        public void Reset()
        {
        }
        public bool SaveArc(string arg0, string arg1, object arg2, out global::Brimeto.Notelib.NLSmartString arg3)
        {
            arg3 = default;
            return default;
        }
        public void SetRadius(double arg0)
        {
        }
        public void Undo()
        {
        }
        public void UpdateArcElevations(global::Brimeto.SCS900.Framework.Data.IGCPoint arg0, global::Brimeto.SCS900.Framework.Data.IGCPoint arg1, global::Brimeto.SCS900.Framework.Data.IGCPoint arg2)
        {
        }
        public global::Brimeto.SCS900.Framework.Data.IGCPoint ArcEndPoint { get; set; }
        public global::Brimeto.SCS900.Framework.Data.IGCPoint ArcStartPoint { get; set; }
        public global::Brimeto.SCS900.Framework.Data.IGCPoint CenterPoint { get; set; }
        public bool IsReadyToSave { get; set; }
        public object Radius { get; set; }
        public object TopOfArcPoint { get; set; }
    }

    public partial class CreateCircleModel
    {
        public void Reset()
        {
        }
        public bool SaveCircle(string arg0, string arg1, object arg2, out global::Brimeto.Notelib.NLSmartString arg3)
        {
            arg3 = default;
            return default;
        }
        public void SetRadius(double arg0)
        {
        }
        public void Undo()
        {
        }
        public void UpdatePointElevations(global::Brimeto.SCS900.Framework.Data.IGCPoint arg0, global::Brimeto.SCS900.Framework.Data.IGCPoint arg1)
        {
        }
        public global::Brimeto.SCS900.Framework.Data.IGCPoint CenterPoint { get; set; }
        public global::Brimeto.SCS900.Framework.Data.IGCPoint OutsidePoint { get; set; }
        public int Radius { get; set; }
    }
}
