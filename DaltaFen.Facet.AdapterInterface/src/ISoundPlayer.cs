/*
 * Plays a sound file by name, with a flag marking the sound as urgent.
 */
namespace DaltaFen.Facet.AdapterInterface
{
    public interface ISoundPlayer
    {
        void PlaySoundAsync(string sndFileName, bool isUrgent);
    }
}
