namespace SELMELIN.Utilities.Translation
{
    /// <summary>Where a translator reads its words from.</summary>
    public enum TranslatorType
    {
        DB,
        XML,
        Json,
        Mixed
    }
}
