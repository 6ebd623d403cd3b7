namespace SingleFeeder
{
    /// <summary>
    /// Die Sprachen, in denen das FrameMaker-Plug-in seine Texte (SFLocalization.h) bekommt.
    /// </summary>
    public enum FrameMakerLanguageConstant
    {
        English,
        German
    }
}
