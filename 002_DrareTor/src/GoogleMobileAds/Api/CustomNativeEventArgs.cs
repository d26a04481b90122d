namespace GoogleMobileAds.Api
{
    using System;

    /// <summary>
    /// Native custom template ad event args.
    /// </summary>
    public class CustomNativeEventArgs : EventArgs
    {
        /// <summary>
        /// Gets or sets the custom native template ad received.
        /// </summary>
        /// <value>A custom native template received from an ad call.</value>
        public CustomNativeTemplateAd nativeAd { get; set; }
    }
}
