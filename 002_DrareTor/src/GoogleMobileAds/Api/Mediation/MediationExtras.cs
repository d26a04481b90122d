namespace GoogleMobileAds.Api.Mediation
{
    using System.Collections.Generic;

    /// <summary>
    /// Provides per adapter network publisher preferences.
    /// </summary>
    public abstract class MediationExtras
    {
        /// <summary>
        /// Gets the extras.
        /// </summary>
        /// <value>The extras.</value>
        public Dictionary<string, string> Extras { get; protected set; }
        /// <summary>
        /// Gets the Android mediation extra builder class name.
        /// </summary>
        /// <value>The Android mediation extra builder class name.</value>
        public abstract string AndroidMediationExtraBuilderClassName { get; }
        /// <summary>
        /// Gets the iOS mediation extra builder class name.
        /// </summary>
        /// <value>The iOS mediation extra builder class name.</value>

        public abstract string IOSMediationExtraBuilderClassName { get; }

        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="T:GoogleMobileAds.Api.Mediation.MediationExtras"/> class.
        /// </summary>
        public MediationExtras()
        {
            // Extras starts as an empty dictionary, not null, and only subclasses can replace it
            // through the protected setter.
            this.Extras = new Dictionary<string, string>();
        }
    }
}
