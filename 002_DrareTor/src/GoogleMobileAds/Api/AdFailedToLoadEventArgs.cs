namespace GoogleMobileAds.Api
{
    using System;

    /// <summary>
    /// Android failed to load event args.
    /// </summary>
    public class AdFailedToLoadEventArgs : EventArgs
    {
        /// <summary>
        /// Gets or sets the Android failed to load error message.
        /// </summary>
        /// <value>The message.</value>
        public String Message { get; set; }
    }
}
