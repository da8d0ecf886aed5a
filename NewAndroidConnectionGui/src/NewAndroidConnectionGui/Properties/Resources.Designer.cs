namespace NewAndroidConnectionGui.Properties
{
  using System.ComponentModel;
  using System.Reflection;
  using System.Runtime.CompilerServices;

  /// <summary>
  ///   一个强类型的资源类，用于查找本地化的字符串等。
  /// </summary>
  [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
  [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
  internal class Resources
  {
    /// <summary>
    ///   返回此类使用的缓存的 ResourceManager 实例。
    /// </summary>
    private static global::System.Resources.ResourceManager resourceMan;

    /// <summary>
    ///   重写当前线程的 CurrentUICulture 属性，对
    ///   使用此强类型资源类的所有资源查找执行重写。
    /// </summary>
    private static global::System.Globalization.CultureInfo resourceCulture;
    [MethodImplAttribute(MethodImplOptions.NoInlining)]

    internal Resources()
    {
    }

    /// <summary>
    ///   返回此类使用的缓存的 ResourceManager 实例。
    /// </summary>
    [global::System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    internal static global::System.Resources.ResourceManager ResourceManager
    {
	    [MethodImplAttribute(MethodImplOptions.NoInlining)]

	    get
	    {
		    if (object.ReferenceEquals(resourceMan, null))
		    {
			    global::System.Resources.ResourceManager manager = new global::System.Resources.ResourceManager("NewAndroidConnectionGui.Properties.Resources", typeof(global::NewAndroidConnectionGui.Properties.Resources).Assembly);
			    resourceMan = manager;
		    }
		    return resourceMan;
	    }
    }

    /// <summary>
    ///   使用此强类型资源类，为所有资源查找
    ///   重写当前线程的 CurrentUICulture 属性。
    /// </summary>
    [global::System.ComponentModel.EditorBrowsableAttribute(EditorBrowsableState.Advanced)]
    internal static global::System.Globalization.CultureInfo Culture
    {
	    [MethodImplAttribute(MethodImplOptions.NoInlining)]

        get
        {
          return resourceCulture;
        }
	    [MethodImplAttribute(MethodImplOptions.NoInlining)]

	    set
        {
          resourceCulture = value;
        }
    }
  }
}
