namespace SingleFeeder
{
    /// <summary>
    /// The steps in the addin, prefixed by the nature of the screen (WPF or Add In), numbered in order so you can keep track of the steps
    /// </summary>
    public enum SFAddInStep
    {
        /// <summary>
        /// Stop is the first member and so the default value of zero.
        /// </summary>
        Stop,
        FirstWPFStep,
        /// <summary>
        /// Members alternate between WPF and add-in steps, so reordering them changes every step's
        /// numeric value.
        /// </summary>
        FirstAddInStep,
        SecondWPFStep,
        SecondAddInStep,
        ThirdWPFStep,
        ThirdAddInStep,
        FourthWPFStep,
        FourthAddInStep,
        FifthWPFStep,
        FifthAddInStep,
        Finished
    }
}
