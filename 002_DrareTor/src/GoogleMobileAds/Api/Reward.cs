namespace GoogleMobileAds.Api
{
    using System;

    /// <summary>
    /// Reward.
    /// </summary>
    public class Reward : EventArgs
    {
        /// <summary>
        /// Gets or sets the rewarded item type.
        /// </summary>
        /// <value>The item type.</value>
        public string Type { get; set; }

        /// <summary>
        /// Gets or sets the rewarded item amount.
        /// </summary>
        /// <value>The amount.</value>
        public double Amount { get; set; }
    }
}
