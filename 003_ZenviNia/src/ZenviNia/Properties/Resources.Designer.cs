namespace ZenviNia.Properties
{
  [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
  [System.Diagnostics.DebuggerNonUserCodeAttribute()]
  internal class Resources
  {
    private static global::System.Resources.ResourceManager resourceMan;

    private static global::System.Globalization.CultureInfo resourceCulture;

    [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
    internal Resources()
    {
    }

    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    internal static global::System.Resources.ResourceManager ResourceManagerCache
    {
        get
        {
            if ((resourceMan == null))
            {
                resourceMan = new global::System.Resources.ResourceManager("ZenviNia.Resources", typeof(Resources).Assembly);
            }
            return resourceMan;
        }
    }
    
    [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
    internal static global::System.Globalization.CultureInfo Culture {
        get {
            return resourceCulture;
        }
        set {
            resourceCulture = value;
        }
    }
    
    internal static System.Drawing.Bitmap BitmapResourceOne {
      get {
        object obj = ResourceManagerCache.GetObject("cmdCameraSync", resourceCulture);
        return ((System.Drawing.Bitmap)(obj));
      }
    }
    
    internal static System.Drawing.Bitmap BitmapResourceTwo {
      get {
        object obj = ResourceManagerCache.GetObject("cmdCameraSyncOff", resourceCulture);
        return ((System.Drawing.Bitmap)(obj));
      }
    }
    
    internal static System.Drawing.Bitmap BitmapResourceThree {
      get {
        object obj = ResourceManagerCache.GetObject("cmdHideAll", resourceCulture);
        return ((System.Drawing.Bitmap)(obj));
      }
    }
    
    internal static System.Drawing.Bitmap BitmapResourceFour {
      get {
        object obj = ResourceManagerCache.GetObject("cmdSolutionRecording", resourceCulture);
        return ((System.Drawing.Bitmap)(obj));
      }
    }
    
    internal static System.Drawing.Bitmap BitmapResourceFive {
      get {
        object obj = ResourceManagerCache.GetObject("cmdSolutionRecordingOff", resourceCulture);
        return ((System.Drawing.Bitmap)(obj));
      }
    }
    
    internal static System.Drawing.Icon IconResource {
      get {
        object obj = ResourceManagerCache.GetObject("ggIcon", resourceCulture);
        return ((System.Drawing.Icon)(obj));
      }
    }
    
    internal static System.Drawing.Bitmap BitmapResourceSix {
      get {
        object obj = ResourceManagerCache.GetObject("help", resourceCulture);
        return ((System.Drawing.Bitmap)(obj));
      }
    }
    
    internal static System.Drawing.Bitmap BitmapResourceSeven {
      get {
        object obj = ResourceManagerCache.GetObject("license-add", resourceCulture);
        return ((System.Drawing.Bitmap)(obj));
      }
    }
    
    internal static System.Drawing.Bitmap BitmapResourceEight {
      get {
        object obj = ResourceManagerCache.GetObject("office", resourceCulture);
        return ((System.Drawing.Bitmap)(obj));
      }
    }
  }
}
