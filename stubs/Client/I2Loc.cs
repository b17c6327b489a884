// Stand-in for I2 Localization (I2.Loc): with no translation tables, a term is its own text.
namespace I2.Loc
{
    public static class LocalizationManager
    {
        public static string GetTermTranslation(string term) => term;
    }

    public static class ScriptLocalization
    {
        public static string Get(string term) => term;
    }
}
