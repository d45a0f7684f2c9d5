// Texts of the spirometry exercise screens (German set), read by key through the Localization markup extension.
// (Named ExerciseSpiroGERMAN.cs so that the SDK names the embedded .resx after this class.)
namespace DrataRa.Ressources.Language
{
    public class ExerciseSpiroGERMAN
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal ExerciseSpiroGERMAN() { }

        public static global::System.Resources.ResourceManager ResourceManager =>
            resourceMan ??= new global::System.Resources.ResourceManager("DrataRa.Ressources.Language.ExerciseSpiroGERMAN", typeof(ExerciseSpiroGERMAN).Assembly);
    }
}
