namespace EasyMobile
{
    /// <summary>
    /// Attributes to specify Giphy upload API parameters for promotions. 
    /// </summary>
    public struct GiphyUploadParams
    {
        /// <summary>
        /// As a struct, unset strings stay null and isHidden stays false.
        /// </summary>
        public string localImagePath;
        public string sourceImageUrl;
        public string tags;
        public string sourcePostUrl;
        public bool isHidden;
    }
}
