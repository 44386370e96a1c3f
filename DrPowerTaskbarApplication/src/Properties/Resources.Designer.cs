namespace DrPowerTaskbarApplication.Properties
{
    /// <summary>
    /// Tray icons of Resources.resx: green normal, yellow caution, gray function off.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    resourceMan = new global::System.Resources.ResourceManager("DrPowerTaskbarApplication.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static global::System.Drawing.Icon WS_LOGO_Gray
        {
            get { return ((global::System.Drawing.Icon)(ResourceManager.GetObject("WS_LOGO_Gray"))); }
        }

        internal static global::System.Drawing.Icon WS_LOGO_Green
        {
            get { return ((global::System.Drawing.Icon)(ResourceManager.GetObject("WS_LOGO_Green"))); }
        }

        internal static global::System.Drawing.Icon WS_LOGO_Yellow
        {
            get { return ((global::System.Drawing.Icon)(ResourceManager.GetObject("WS_LOGO_Yellow"))); }
        }
    }
}
