// Stand-in for the host application: names of the host's measuring-mode images.
namespace Brimeto.SCS900.GPS
{
    /// <summary>Names of the measuring-mode images; each name is the image's own name.</summary>
    public static class Images
    {
        public const string Gps_Dynamic = nameof(Gps_Dynamic);
        public const string Gps_Static = nameof(Gps_Static);
        public const string TS_StandingTracking = nameof(TS_StandingTracking);
        public const string TS_TrkAverage = nameof(TS_TrkAverage);
    }
}
