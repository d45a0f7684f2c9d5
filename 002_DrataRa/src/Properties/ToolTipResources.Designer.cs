// Strongly typed access to ToolTipResources.resx: the tooltips of the charts and of the device menu.
namespace DrataRa.Properties {
    public class ToolTipResources {
        private static global::System.Resources.ResourceManager resourceMan;
        private static global::System.Globalization.CultureInfo resourceCulture;

        internal ToolTipResources() { }

        public static global::System.Resources.ResourceManager ResourceManager =>
            resourceMan ??= new global::System.Resources.ResourceManager("DrataRa.Properties.ToolTipResources", typeof(ToolTipResources).Assembly);

        public static global::System.Globalization.CultureInfo Culture { get => resourceCulture; set => resourceCulture = value; }

        public static string DEVICEExport => ResourceManager.GetString("DEVICEExport", resourceCulture);
        public static string DEVICEImport => ResourceManager.GetString("DEVICEImport", resourceCulture);
        public static string DEVICEUnknown => ResourceManager.GetString("DEVICEUnknown", resourceCulture);
        public static string DEVICEUpdate => ResourceManager.GetString("DEVICEUpdate", resourceCulture);
        public static string MVVGraph => ResourceManager.GetString("MVVGraph", resourceCulture);
        public static string OXIHRGraph => ResourceManager.GetString("OXIHRGraph", resourceCulture);
        public static string OXIMainGraph => ResourceManager.GetString("OXIMainGraph", resourceCulture);
        public static string OXISpO2Graph => ResourceManager.GetString("OXISpO2Graph", resourceCulture);
        public static string SVCGraph => ResourceManager.GetString("SVCGraph", resourceCulture);
    }
}
