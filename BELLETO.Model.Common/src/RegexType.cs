namespace BELLETO.Model.Common
{
    /// <summary>
    /// The kind of input that InputRegex.RegexInputData checks; kinds it has no check for accept everything.
    /// </summary>
    public enum RegexType
    {
        Figure,
        Letters,
        CH,
        SpecialCharacter,
        Email,
        InternetURL,
        PhoneNumber,
        IDNumber,
        DocName,
        NotSpecialCharacter,
        SpecificCharacter,
        DefaultChar,
        RefPointName,
        SpecialString,
        String,
        Common,
        名称描述,
        NormalName,
        HzLettersNum,
        Exp_SpecialChar1,
        Special
    }
}
