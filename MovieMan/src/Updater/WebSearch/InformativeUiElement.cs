namespace MovieMan.Updater.WebSearch
{
    /// <summary>
    /// Input elements of the update window that carry information in the current search step
    /// (see the Is...Informative flags of WebSearchBase); UiElementsConverter tests a list of them.
    /// </summary>
    public enum InformativeUiElement
    {
        KeyWordTextBox,
        ResultFirstComboBox,
        ResultSecondComboBox,
        ResultThirdComboBox
    }
}
