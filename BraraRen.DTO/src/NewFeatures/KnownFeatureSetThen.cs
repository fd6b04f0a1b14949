namespace BraraRen.DTO.NewFeatures
{
    /// <summary>
    /// Lists known 'then' statements that a NewFeatureSet may offer.
    /// </summary>
    public static class KnownFeatureSetThen
    {
        /// <summary>
        /// The app should show feature bubbles to inform the customer that they can now declare what medications they'd like to be told may be running out in the medications list.
        /// </summary>
        public const string ManageScriptListExpectations = "manage-script-list-expectations";
    }
}
