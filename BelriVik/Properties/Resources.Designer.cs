namespace BelriVik.Properties
{
    /// <summary>
    /// Strongly typed access to Resources.resx: the green and red status images of WSGTab.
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
                    resourceMan = new global::System.Resources.ResourceManager("BelriVik.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static global::System.Drawing.Bitmap green => (global::System.Drawing.Bitmap)ResourceManager.GetObject("green");

        internal static global::System.Drawing.Bitmap red => (global::System.Drawing.Bitmap)ResourceManager.GetObject("red");
    }
}
