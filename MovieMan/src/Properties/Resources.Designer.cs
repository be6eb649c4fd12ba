namespace MovieMan.Properties {
    /// <summary>
    ///   A lokalizált karakterláncok kereséséhez végzett erősen típusos erőforrás-osztály.
    /// </summary>
    // Ez az osztály a ResGen vagy a Visual Studio az eszköz, például a ResGen vagy az Erőforrások végrehajtásával automatikusan létrehoz, 
    // egy StronglyTypedResourceBuilder
    // osztály a StronglyTypedResourceBuilder.cs fájl Visual Studio projekt.
    // A tagok hozzáadásához vagy eltávolításához szerkessze a .ResX fájlt, majd futtassa újra a ResGen parancsot,
    // vagy törölje a VS projektből a .cs fájlt, majd adja hozzá újra a Visual Studio projekt 
    // megújítása érdekében.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   Visszaadja az ezt az osztályt használó gyorsítótárazott ResourceManager példányt.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("MovieMan.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Minden erőforrás-keresés felülírása az aktuális szál CurrentUICulture tulajdonságával.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
    }
}
