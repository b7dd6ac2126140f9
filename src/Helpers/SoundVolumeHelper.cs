/*
 * Sets the volume of one FMOD VCA from the number typed into the matching input field, chosen by a
 * key such as "Walking" or "Bluing". "Walking" controls the Character VCA. Each other key uses a
 * VCA of the same name, and the "AssemblyTable" key reads the AssemblingTable field. Keys not
 * listed do nothing.
 */
using FMODUnity;
using UnityEngine.UI;

namespace Helpers
{
    public class SoundVolumeHelper : UnityEngine.MonoBehaviour {

        public InputField Walking, AssemblingTable, Case, GunHandling, GunShooting, Bluing, CleaningRag, OilRag, Sandblasting;

        /// <summary>
        /// The field text must parse with float.Parse under the current culture, or the call throws
        /// before any volume is set. The parsed number goes to setVolume as typed, with no range
        /// check.
        /// </summary>
        public void SetVolume(string path) {
            switch (path) {
                case "Walking":
                    RuntimeManager.GetVCA("vca:/Character").setVolume(float.Parse(Walking.text));
                    break;
                case "AssemblyTable":
                    RuntimeManager.GetVCA("vca:/AssemblyTable").setVolume(float.Parse(AssemblingTable.text));
                    break;
                case "Case":
                    RuntimeManager.GetVCA("vca:/Case").setVolume(float.Parse(Case.text));
                    break;
                case "GunHandling":
                    RuntimeManager.GetVCA("vca:/GunHandling").setVolume(float.Parse(GunHandling.text));
                    break;
                case "GunShooting":
                    RuntimeManager.GetVCA("vca:/GunShooting").setVolume(float.Parse(GunShooting.text));
                    break;
                case "Bluing":
                    RuntimeManager.GetVCA("vca:/Bluing").setVolume(float.Parse(Bluing.text));
                    break;
                case "CleaningRag":
                    RuntimeManager.GetVCA("vca:/CleaningRag").setVolume(float.Parse(CleaningRag.text));
                    break;
                case "OilRag":
                    RuntimeManager.GetVCA("vca:/OilRag").setVolume(float.Parse(OilRag.text));
                    break;
                case "Sandblasting":
                    RuntimeManager.GetVCA("vca:/Sandblasting").setVolume(float.Parse(Sandblasting.text));
                    break;
            }
        }
    }
}
