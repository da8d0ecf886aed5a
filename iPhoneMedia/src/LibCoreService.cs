/*
 * Holds process-wide product and environment state in one lazily created instance. The static
 * constructor hooks domain-wide exception and assembly-load handlers, and the constructor builds
 * the workspace helper that later calls depend on. InitialzieEnv copies product, program and
 * station data from the caller once, then adds the workspace's DLL search paths to the domain's
 * probing path. Mutex names, the IPC key and the type code are all derived from the current
 * product, so they should be read only after initialization; before it they reflect the enum's
 * default value.
 */
using System;
using System.IO;
using Microsoft.Win32;
using Nt.WinTool;

namespace iPhoneMedia
{
    public class LibCoreService : LibRuntimeBusService, ILibCoreService, ILibRuntimeBusService, ILibBusServiceBase, ILibServiceDescBase
    {
        private static LibCoreService _instance = null;
        private ProductKind currentProduct;
        private string currentProductVersion;
        private bool initialized = false;
        private bool initializedVsIdeEnvProductTypeCode = false;
        private ICostomMode m_CostomMode;
        private ILibProgramFunc m_ProgramFunc;
        private LibPhoneCategory currentPhoneCategory = LibPhoneCategory.Android;
        private string productTypeCode = "91HelperStd";
        private DateTime startTime;
        private WorkStationKind stationKind;
        private LibSyncCfgInfo syncCfgInfo;
        private WorkspaceHelper workspaceHelper;

        /// <summary>
        /// Runs once, before the first use of the type, so the handlers are registered before any
        /// instance exists.
        /// </summary>
        static LibCoreService()
        {
            AppDomain currentDomain = AppDomain.CurrentDomain;
            currentDomain.UnhandledException += new UnhandledExceptionEventHandler(SysCommHelper.CatchAppDomainUnhandledException);
            currentDomain.AssemblyLoad += new AssemblyLoadEventHandler(SysCommHelper.LibDomainAssemblyLoad);
        }

        private LibCoreService()
        {
            // Created here rather than in InitialzieEnv because that method and IsDebugEnv read
            // Workspace.
            this.workspaceHelper = new WorkspaceHelper(this);
        }

        public string GetIPCServerKey()
        {
            // Product enum name, a dot, then the shared key, e.g. "PCSuiteStd." followed by the
            // MsgIPCServerKey value.
            return string.Format("{0}.{1}", (object)this.CurrentProduct, (object)LibWorkspaceConst.MsgIPCServerKey);
        }

        private string GetVsIdeEnvProductTypeCode()
        {
            string str = "";
            RegistryKey localMachine = Registry.LocalMachine;           
            RegistryKey regKey = localMachine.CreateSubKey(string.Format("SOFTWARE\\{0}", (object)"ExampleSoft"));
            // The finally block closes the registry handle even if the body throws.
            try
            {
                if (string.IsNullOrEmpty(str))
                    str = "91HelperStd";
            }
            finally
            {
                regKey.Close();
            }
            return str;
        }

        public void InitialzieEnv(LibEnvInfo envInfo)
        {
            // Only the first call takes effect; later calls are ignored even when they pass
            // different values.
            if (this.initialized)
                return;
            this.initialized = true;
            this.stationKind = envInfo.WorkStationKind;
            this.CurrentProduct = envInfo.ProductKind;
            this.ProgramKind = envInfo.ProgramKind;
            // This moment is what ProductStratTime reports.
            this.startTime = DateTime.Now;
            this.m_ProgramFunc = envInfo.ProgramFunc;
            AppDomain currentDomain = AppDomain.CurrentDomain;
            // Each listed directory becomes a place the domain searches when resolving assemblies.
            string[] strArray = Workspace.DllSearchPaths;
            for (int index = 0; index < strArray.Length; ++index)
            {
                string path = strArray[index];
                currentDomain.AppendPrivatePath(path);
            }
        }

        public string AnyDoorInstanceMutex
        {
            get
            {
                // Enum ToString gives the member name, so PCSuiteStd yields
                // "3.0AnyDoor_INSTANCE_MUTEXPCSuiteStd".
                return "3.0AnyDoor_INSTANCE_MUTEX" + ((object)this.currentProduct).ToString();
            }
        }

        public ICostomMode CostomMode
        {
            get
            {
                return this.m_CostomMode;
            }
        }

        public string CurrentLanguage
        {
            get
            {
                return ResxManager.CurrentLanguageName;
            }
        }

        public LibPhoneCategory CurrentPhoneCategory
        {
            get
            {
                return this.currentPhoneCategory;
            }
            set
            {
                this.currentPhoneCategory = value;
            }
        }

        public ProductKind CurrentProduct
        {
            get
            {
                return this.currentProduct;
            }
            set
            {
                this.currentProduct = value;
            }
        }

        public string CurrentProductVersion
        {
            get
            {
                return this.currentProductVersion;
            }
            set
            {
                this.currentProductVersion = value;
            }
        }

        public string CurrentProductZone
        {
            get
            {
                // Fixed value regardless of product or CurrentLanguage.
                return "zh-CN";
            }
        }

        public static ILibCoreService Instance
        {
            get
            {
                // First access constructs the object; later accesses return that same instance,
                // and the private constructor leaves this as the only way to create one.
                if (LibCoreService._instance == null)
                    LibCoreService._instance = new LibCoreService();
                return (ILibCoreService)LibCoreService._instance;
            }
        }

        public bool IsDebugEnv
        {
            get
            {
                // Checked on every read, so creating or deleting the file changes the result while
                // running.
                return File.Exists(Workspace.DebugFilePath);
            }
        }

        public string PCSuiteMainStartedMutex
        {
            get
            {
                string str = string.Empty;
                // PCSuiteStd, PCSuiteMoborobo and ThreeGStd share one name; any other product gets
                // an empty string.
                switch (this.CurrentProduct)
                {
                    case ProductKind.PCSuiteStd:
                    case ProductKind.PCSuiteMoborobo:
                    case ProductKind.ThreeGStd:
                        return "91HelperStd3.0MainStarted";
                    case ProductKind.PCSuiteMacrobile:
                        return "91HelperMacrobile3.0MainStarted";
                    default:
                        return str;
                }
            }
        }

        public string ProductMutex
        {
            get
            {
                string str = string.Empty;
                // Each listed product gets its own name; any other product gets an empty string.
                switch (this.CurrentProduct)
                {
                    case ProductKind.PCSuiteStd:
                        return "91HelperStd3.0RestructMobileDeviceHelper_INSTANCE_MUTEX";
                    case ProductKind.PCSuiteMoborobo:
                        return "91HelperMoborobo3.0RestructMobileDeviceHelper_INSTANCE_MUTEX";
                    case ProductKind.PCSuiteMacrobile:
                        return "91HelperMacrobile3.0RestructMobileDeviceHelper_INSTANCE_MUTEX";
                    case ProductKind.ThreeGStd:
                        return "3GExperienceDeviceHelper_MUTEX";
                    default:
                        return str;
                }
            }
        }

        public DateTime ProductStratTime
        {
            get
            {
                return this.startTime;
            }
        }

        public string ProductTypeCode
        {
            get
            {
                // Computed on the first read and cached, so a later change to CurrentProduct does
                // not update it. A product not listed keeps the field's initial "91HelperStd";
                // ThreeGStd, for example, becomes "91Helper3GExperience".
                if (!this.initializedVsIdeEnvProductTypeCode)
                {
                    switch (this.currentProduct)
                    {
                        case ProductKind.PCSuiteStd:
                            this.productTypeCode = "91HelperStd";
                            break;
                        case ProductKind.PCSuiteMoborobo:
                            this.productTypeCode = "91HelperMoborobo";
                            break;
                        case ProductKind.PCSuiteMacrobile:
                            this.productTypeCode = "91HelperMacrobile";
                            break;
                        case ProductKind.ThreeGStd:
                            this.productTypeCode = "91Helper3GExperience";
                            break;
                    }
                    this.initializedVsIdeEnvProductTypeCode = true;
                }
                return this.productTypeCode;
            }
        }

        public ILibProgramFunc ProgramFunc
        {
            get
            {
                return this.m_ProgramFunc;
            }
            set
            {
                this.m_ProgramFunc = value;
            }
        }

        /// <summary>
        /// Set only by InitialzieEnv and used by SingleProgressMutex to choose a mutex name.
        /// </summary>
        public ProgramKind ProgramKind { get; private set; }

        public string QuickInstallInstanceMutex
        {
            get
            {
                return "3.0QuickInstall_INSTANCE_MUTEX" + ((object)this.currentProduct).ToString();
            }
        }

        public ILibResourceManager ResourceManager { get; set; }

        public string RestructPCSuiteInstanceMutex
        {
            get
            {
                return "3.0RestructPCSuite_INSTANCE_MUTEX" + ((object)this.currentProduct).ToString();
            }
        }

        public string SingleProgressMutex
        {
            get
            {
                // Installer programs use the QuickInstall name and every other kind uses the
                // RestructPCSuite name, e.g. an Installer under PCSuiteStd gets
                // "3.0QuickInstall_INSTANCE_MUTEXPCSuiteStd".
                if (this.ProgramKind == iPhoneMedia.ProgramKind.Installer)
                    return this.QuickInstallInstanceMutex;
                else
                    return this.RestructPCSuiteInstanceMutex;
            }
        }

        public ILibSyncCfgInfo SyncCfgInfo
        {
            get
            {
                // Created on first access with this service as its owner, then reused on every
                // later read.
                if (this.syncCfgInfo == null)
                    this.syncCfgInfo = new LibSyncCfgInfo(this);
                return (ILibSyncCfgInfo)this.syncCfgInfo;
            }
        }

        public IWorkspaceHelper Workspace
        {
            get
            {
                return (IWorkspaceHelper)this.workspaceHelper;
            }
        }

        public WorkStationKind WorkStationKind
        {
            get
            {
                return this.stationKind;
            }
        }
    }
}
