// Stand-in for the host application: Brimeto.SCS900.Framework.Sounds, the application's sounds (kept as a list, not played).
namespace Brimeto.SCS900.Framework.Sounds
{
    using System.Collections.Generic;

    /// <summary>The sounds the application can play.</summary>
    public enum SoundType
    {
        Alarm,
        DmeasrVerifyDmeasrVerifyShotDmeasrVerifyShot,
        DmeasrVerifyDmeasrVerifyShotDmeasrVerifyShotSouthDmeasrVerifyShotSouthEastDmeasrVerifyShotSouthWestDmeasrVerifyShotWest,
        FlashZoneEnterPrehiety,
        FlashZoneViolation,
        JobSaved,
        MEASUREMENT,
        NoDataFound,
        PageNotFound,
        SND_TASK_DONE,
        SOUND_COARSE_THRESHOLD,
        SOUND_FINE_THRESHOLD,
        SOUND_RTK_CHANGE,
        SOUND_TARGET_LOST,
        SOUND_WARNING,
        SOU_MEASUREDONE,
        Take_Shot,
        Warning,
        e_KeyClickSound,
    }

    /// <summary>Plays the application's sounds.</summary>
    public interface ISoundManager
    {
        void PlayAsyncSound(SoundType sound);

        bool IsLooping(SoundType sound);

        void SuspendSound(params SoundType[] sounds);

        void ResumeAll();
    }

    /// <summary>
    /// A sound player without a speaker: it keeps the sounds asked for, in order, and the suspended ones.
    /// No sound loops, so <see cref="IsLooping"/> is always false.
    /// </summary>
    public class SoundManager : ISoundManager
    {
        private readonly HashSet<SoundType> suspended = new HashSet<SoundType>();

        public List<SoundType> Played { get; } = new List<SoundType>();

        public void PlayAsyncSound(SoundType sound)
        {
            if (!suspended.Contains(sound))
            {
                Played.Add(sound);
            }
        }

        public bool IsLooping(SoundType sound)
        {
            return false;
        }

        public void SuspendSound(params SoundType[] sounds)
        {
            suspended.UnionWith(sounds);
        }

        public void ResumeAll()
        {
            suspended.Clear();
        }
    }
}
