namespace Brimeto.SCS900.FeatureSet
{
    /// <summary>
    /// Names of the station setup shot data that the measure tasks keep in their args.
    /// </summary>
    public static class SCS900Const
    {
        /// <summary>The shot the instrument took (a TSShotData), as the measure step stores it.</summary>
        public const Brimeto.SCS900.Data.JobData.DataID DS_SSShotData = Brimeto.SCS900.Data.JobData.DataID.RECORDSHOT_TSSHOTDATA;

        /// <summary>The location of the point that was shot at.</summary>
        public const string DS_SSShotLocation = "SCS900Const.DS_SSShotLocation";

        /// <summary>The location the shot gives from the station (null for an angle only shot).</summary>
        public const string DS_SSShotHD = "SCS900Const.DS_SSShotHD";

        /// <summary>The azimuth of an angle only shot (null otherwise).</summary>
        public const string DS_SSShotAzimuth = "SCS900Const.DS_SSShotAzimuth";

        /// <summary>The horizontal angle of the shot.</summary>
        public const string DS_SSShotRightAngle = "SCS900Const.DS_SSShotRightAngle";
    }
}
