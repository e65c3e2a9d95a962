// Stand-in for the SmartLocalization library, which no registry serves: LanguageManager reads the project's
// language file, src/Language.resx, built into the game's library.
using System.Resources;

namespace SmartLocalization
{
    public class LanguageManager
    {
        public static LanguageManager Instance { get; } = new LanguageManager();

        readonly ResourceManager language = new ResourceManager("Game.Language", typeof(LanguageManager).Assembly);

        public string GetTextValue(string key)
        {
            return language.GetString(key);
        }
    }
}
