namespace Monitor_Off.Properties
{
    /// <summary>
    /// The strongly typed resources of Resources.resx.
    /// </summary>
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new global::System.Resources.ResourceManager("Monitor_Off.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        /// <summary>
        /// The end user licence agreement.
        /// </summary>
        internal static string EULA
        {
            get { return ResourceManager.GetString("EULA"); }
        }
    }
}
