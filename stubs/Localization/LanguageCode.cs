// Stands in for the localization asset's LanguageCode: the languages the game offers.
public enum LanguageCode { EN, FR, IT, RU, TR, AR, ES, PT, ZH, KO, JA }
