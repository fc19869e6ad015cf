namespace EasyMobile
{
    // Defines how a clip player scales its content.
    public enum ClipPlayerScaleMode
    {
        /// <summary>
        /// None is the zero value and thus the default.
        /// </summary>
        None,
        AutoHeight,
        AutoWidth
    }
}
