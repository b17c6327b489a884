/*
 * Names the game's animals, goods, border sides, buildings, action fields, round phases and the
 * kinds of answer an action can wait for.
 */
namespace garvoVo.Logic.ABV.Model
{
    /// <summary>
    /// None and Any are not real animals; a Pasture starts with Any as its animal.
    /// </summary>
    public enum AnimalType { None, Sheep, Pig, Cow, Horse, Any }

    public enum RessourceType { Wood, Stone, Reed, Iron }

    /// <summary>
    /// These are the keys of FarmField.FarmFieldBorders, which link a field to its borders.
    /// </summary>
    public enum BorderDirection { Left, Right, Top, Bottom }

    public enum BuildingType
    {
        None, Wohnhuette, Stall, Stallung, Schutzhuette, Lagerstaette, Liegestallung, ZimmerHaus,
        Wohnstallhaus, Blockhuette, Hofladen, Zuchtstation, Bauschreinerei, KleinerAnbau, Kuhstall,
        Landsitz, Besamungsstation, Gestuet, Kehlhof, Tischlerei, Hofbrunnen, Reiterhof
    }

    public enum ActionFieldType
    {
        StartspielerHolz, Holz3, Stein1, Stein2, Baustoffe, Erweitern, Zaeune, Mauern, Futtertrog, Stallbau,
        Stallungen, Sondergebaeude1, Sondergebaeude2, Dorfteich, SchweizeundSchafzucht, RinderundSchweinezucht,
        PferdeundSchafzucht
    }

    public enum GamePhase
    {
        BeforeFill1, BeforeFill2, Fill, Work, Return, BeforeFirstBreeding1, BeforeFirstBreeding2,
        BeforeSecondBreeding1, BeforeSecondBreeding2, Breed1, Breed2, AfterBreeding, ExtraBeforeFirstBreeding,
        ExtraBeforeSecondBreeding, ExtraBreed, ExtraAfterBreeding, End
    }

    /// <summary>
    /// WaitForAnswer stores one of these in the round description to say which answer the waiting
    /// action expects.
    /// </summary>
    public enum ReplyType { None, FieldReply, DirectionReply, RessourceReply, BuildingTypeReply, AnimalTypeReply, OptionalReply, FromToReply }
}
