#pragma warning disable 1591

namespace AssistantDataProvider {
    
    
    /// <summary>
    ///Represents a strongly typed in-memory cache of data.
    ///</summary>
    public partial class LocalDataSet : global::System.Data.DataSet {
        
        /// <summary>
        ///Represents strongly named DataRow class.
        ///</summary>
        public partial class OrderRow : global::System.Data.DataRow {
            
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public  string MODEL_ID {
                [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                get {
                    if (this.IsMODEL_IDNull()) {
                        return null;
                    }
                    else {
                        return ((string)(this[this.y7si8wMysR.MODEL_IDColumn]));
                    }
                }
                [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                set {
                    this[this.y7si8wMysR.MODEL_IDColumn] = value;
                }
            }
            
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public  string IMEI {
                [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                get {
                    if (this.IsIMEINull()) {
                        return null;
                    }
                    else {
                        return ((string)(this[this.y7si8wMysR.IMEIColumn]));
                    }
                }
                [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                set {
                    this[this.y7si8wMysR.IMEIColumn] = value;
                }
            }
            
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public  string CURR_SYSTEM_VERSION {
                [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                get {
                    if (this.IsCURR_SYSTEM_VERSIONNull()) {
                        return null;
                    }
                    else {
                        return ((string)(this[this.y7si8wMysR.CURR_SYSTEM_VERSIONColumn]));
                    }
                }
                [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                set {
                    this[this.y7si8wMysR.CURR_SYSTEM_VERSIONColumn] = value;
                }
            }
            
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public  string RUN_OPER_SYSTEM {
                [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                get {
                    if (this.IsRUN_OPER_SYSTEMNull()) {
                        return null;
                    }
                    else {
                        return ((string)(this[this.y7si8wMysR.RUN_OPER_SYSTEMColumn]));
                    }
                }
                [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                set {
                    this[this.y7si8wMysR.RUN_OPER_SYSTEMColumn] = value;
                }
            }
            
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public  string SUB_OPER_USER_ID {
                [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                get {
                    if (this.IsSUB_OPER_USER_IDNull()) {
                        return null;
                    }
                    else {
                        return ((string)(this[this.y7si8wMysR.SUB_OPER_USER_IDColumn]));
                    }
                }
                [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                set {
                    this[this.y7si8wMysR.SUB_OPER_USER_IDColumn] = value;
                }
            }
            
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public  string CLIENT_TYPE {
                [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                get {
                    if (this.IsCLIENT_TYPENull()) {
                        return null;
                    }
                    else {
                        return ((string)(this[this.y7si8wMysR.CLIENT_TYPEColumn]));
                    }
                }
                [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                set {
                    this[this.y7si8wMysR.CLIENT_TYPEColumn] = value;
                }
            }
            
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public  string MOBILE_MAC_ADDR {
                [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                get {
                    if (this.IsMOBILE_MAC_ADDRNull()) {
                        return null;
                    }
                    else {
                        return ((string)(this[this.y7si8wMysR.MOBILE_MAC_ADDRColumn]));
                    }
                }
                [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                set {
                    this[this.y7si8wMysR.MOBILE_MAC_ADDRColumn] = value;
                }
            }
            
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public  string MOBILE_INST_ID {
                [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                get {
                    if (this.IsMOBILE_INST_IDNull()) {
                        return null;
                    }
                    else {
                        return ((string)(this[this.y7si8wMysR.MOBILE_INST_IDColumn]));
                    }
                }
                [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                set {
                    this[this.y7si8wMysR.MOBILE_INST_IDColumn] = value;
                }
            }
            
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public  string LEV_CHANNEL_ID {
                [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                get {
                    if (this.IsLEV_CHANNEL_IDNull()) {
                        return null;
                    }
                    else {
                        return ((string)(this[this.y7si8wMysR.LEV_CHANNEL_IDColumn]));
                    }
                }
                [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                set {
                    this[this.y7si8wMysR.LEV_CHANNEL_IDColumn] = value;
                }
            }
            
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public  string IMSI {
                [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                get {
                    if (this.IsIMSINull()) {
                        return null;
                    }
                    else {
                        return ((string)(this[this.y7si8wMysR.IMSIColumn]));
                    }
                }
                [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                set {
                    this[this.y7si8wMysR.IMSIColumn] = value;
                }
            }
            
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public  string MOBILE_NUM {
                [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                get {
                    if (this.IsMOBILE_NUMNull()) {
                        return null;
                    }
                    else {
                        return ((string)(this[this.y7si8wMysR.MOBILE_NUMColumn]));
                    }
                }
                [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                set {
                    this[this.y7si8wMysR.MOBILE_NUMColumn] = value;
                }
            }
            
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public  string CREATE_LOCAL_DATE {
                [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                get {
                    if (this.IsCREATE_LOCAL_DATENull()) {
                        return null;
                    }
                    else {
                        return ((string)(this[this.y7si8wMysR.CREATE_LOCAL_DATEColumn]));
                    }
                }
                [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                set {
                    this[this.y7si8wMysR.CREATE_LOCAL_DATEColumn] = value;
                }
            }
            
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public  string COMMIT_LOCAL_DATE {
                [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                get {
                    if (this.IsCOMMIT_LOCAL_DATENull()) {
                        return null;
                    }
                    else {
                        return ((string)(this[this.y7si8wMysR.COMMIT_LOCAL_DATEColumn]));
                    }
                }
                [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                set {
                    this[this.y7si8wMysR.COMMIT_LOCAL_DATEColumn] = value;
                }
            }
            
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public  string DOWNLOAD_APPS {
                [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                get {
                    if (this.IsDOWNLOAD_APPSNull()) {
                        return null;
                    }
                    else {
                        return ((string)(this[this.y7si8wMysR.DOWNLOAD_APPSColumn]));
                    }
                }
                [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                set {
                    this[this.y7si8wMysR.DOWNLOAD_APPSColumn] = value;
                }
            }
            
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public  string DOWNLOAD_APPRPS {
                [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                get {
                    if (this.IsDOWNLOAD_APPRPSNull()) {
                        return null;
                    }
                    else {
                        return ((string)(this[this.y7si8wMysR.DOWNLOAD_APPRPSColumn]));
                    }
                }
                [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                set {
                    this[this.y7si8wMysR.DOWNLOAD_APPRPSColumn] = value;
                }
            }
            
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public  string SUCCEE_APPS {
                [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                get {
                    if (this.IsSUCCEE_APPSNull()) {
                        return null;
                    }
                    else {
                        return ((string)(this[this.y7si8wMysR.SUCCEE_APPSColumn]));
                    }
                }
                [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                set {
                    this[this.y7si8wMysR.SUCCEE_APPSColumn] = value;
                }
            }
            
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public  string FAIL_APPS {
                [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                get {
                    if (this.IsFAIL_APPSNull()) {
                        return null;
                    }
                    else {
                        return ((string)(this[this.y7si8wMysR.FAIL_APPSColumn]));
                    }
                }
                [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                set {
                    this[this.y7si8wMysR.FAIL_APPSColumn] = value;
                }
            }
            
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public  string REPEAT_APPS {
                [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                get {
                    if (this.IsREPEAT_APPSNull()) {
                        return null;
                    }
                    else {
                        return ((string)(this[this.y7si8wMysR.REPEAT_APPSColumn]));
                    }
                }
                [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                set {
                    this[this.y7si8wMysR.REPEAT_APPSColumn] = value;
                }
            }
            
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public System.DateTime COMPLETE_DATE {
                [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                get {
                    try {
                        return ((global::System.DateTime)(this[this.y7si8wMysR.COMPLETE_DATEColumn]));
                    }
                    catch (global::System.InvalidCastException e) {
                        throw new global::System.Data.StrongTypingException(((string)(global::ResourceLookup.ErrorMessages.GetString(4974))), e);
                    }
                }
                [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                set {
                    this[this.y7si8wMysR.COMPLETE_DATEColumn] = value;
                }
            }

            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public int IS_COMMIT_LOCAL_DATE_ERROR {
                [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                get {
                    if (this.IsIS_COMMIT_LOCAL_DATE_ERRORNull()) {
                        return 0;
                    }
                    else {
                        return ((int)(this[this.y7si8wMysR.IS_COMMIT_LOCAL_DATE_ERRORColumn]));
                    }
                }
                [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                set {
                    this[this.y7si8wMysR.IS_COMMIT_LOCAL_DATE_ERRORColumn] = value;
                }
            }

            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public int IS_CREATE_LOCAL_DATE_ERROR {
                [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                get {
                    if (this.IsIS_CREATE_LOCAL_DATE_ERRORNull()) {
                        return 0;
                    }
                    else {
                        return ((int)(this[this.y7si8wMysR.IS_CREATE_LOCAL_DATE_ERRORColumn]));
                    }
                }
                [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                set {
                    this[this.y7si8wMysR.IS_CREATE_LOCAL_DATE_ERRORColumn] = value;
                }
            }
            
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public  string OPER_USER_NAME {
                [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                get {
                    if (this.IsOPER_USER_NAMENull()) {
                        return null;
                    }
                    else {
                        return ((string)(this[this.y7si8wMysR.OPER_USER_NAMEColumn]));
                    }
                }
                [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                set {
                    this[this.y7si8wMysR.OPER_USER_NAMEColumn] = value;
                }
            }
            
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public  string MOBILE_CONN_TIME {
                [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                get {
                    if (this.IsMOBILE_CONN_TIMENull()) {
                        return null;
                    }
                    else {
                        return ((string)(this[this.y7si8wMysR.MOBILE_CONN_TIMEColumn]));
                    }
                }
                [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                set {
                    this[this.y7si8wMysR.MOBILE_CONN_TIMEColumn] = value;
                }
            }
            
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public  string REAL_DL_APP_SIZE {
                [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                get {
                    if (this.IsREAL_DL_APP_SIZENull()) {
                        return null;
                    }
                    else {
                        return ((string)(this[this.y7si8wMysR.REAL_DL_APP_SIZEColumn]));
                    }
                }
                [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                set {
                    this[this.y7si8wMysR.REAL_DL_APP_SIZEColumn] = value;
                }
            }
            
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public  string REAL_DL_APP_TIME {
                [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                get {
                    if (this.IsREAL_DL_APP_TIMENull()) {
                        return null;
                    }
                    else {
                        return ((string)(this[this.y7si8wMysR.REAL_DL_APP_TIMEColumn]));
                    }
                }
                [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                set {
                    this[this.y7si8wMysR.REAL_DL_APP_TIMEColumn] = value;
                }
            }
            
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public  string INST_APP_SUCC_SIZE {
                [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                get {
                    if (this.IsINST_APP_SUCC_SIZENull()) {
                        return null;
                    }
                    else {
                        return ((string)(this[this.y7si8wMysR.INST_APP_SUCC_SIZEColumn]));
                    }
                }
                [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                set {
                    this[this.y7si8wMysR.INST_APP_SUCC_SIZEColumn] = value;
                }
            }
            
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public  string INST_APP_SUCC_TIME {
                [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                get {
                    if (this.IsINST_APP_SUCC_TIMENull()) {
                        return null;
                    }
                    else {
                        return ((string)(this[this.y7si8wMysR.INST_APP_SUCC_TIMEColumn]));
                    }
                }
                [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                set {
                    this[this.y7si8wMysR.INST_APP_SUCC_TIMEColumn] = value;
                }
            }
            
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public  string CHECKSUM {
                [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                get {
                    if (this.IsCHECKSUMNull()) {
                        return null;
                    }
                    else {
                        return ((string)(this[this.y7si8wMysR.CHECKSUMColumn]));
                    }
                }
                [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                set {
                    this[this.y7si8wMysR.CHECKSUMColumn] = value;
                }
            }
            
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public  string MOBILE_BRAND {
                [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                get {
                    if (this.IsMOBILE_BRANDNull()) {
                        return null;
                    }
                    else {
                        return ((string)(this[this.y7si8wMysR.MOBILE_BRANDColumn]));
                    }
                }
                [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                set {
                    this[this.y7si8wMysR.MOBILE_BRANDColumn] = value;
                }
            }
            
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public  string MOBILE_TYPE {
                [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                get {
                    if (this.IsMOBILE_TYPENull()) {
                        return null;
                    }
                    else {
                        return ((string)(this[this.y7si8wMysR.MOBILE_TYPEColumn]));
                    }
                }
                [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                set {
                    this[this.y7si8wMysR.MOBILE_TYPEColumn] = value;
                }
            }
            
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public  string MOBILE_MODEL_NAME {
                [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                get {
                    if (this.IsMOBILE_MODEL_NAMENull()) {
                        return null;
                    }
                    else {
                        return ((string)(this[this.y7si8wMysR.MOBILE_MODEL_NAMEColumn]));
                    }
                }
                [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                set {
                    this[this.y7si8wMysR.MOBILE_MODEL_NAMEColumn] = value;
                }
            }
            
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public  string MOBILE_HARDWARE_ID {
                [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                get {
                    if (this.IsMOBILE_HARDWARE_IDNull()) {
                        return null;
                    }
                    else {
                        return ((string)(this[this.y7si8wMysR.MOBILE_HARDWARE_IDColumn]));
                    }
                }
                [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                set {
                    this[this.y7si8wMysR.MOBILE_HARDWARE_IDColumn] = value;
                }
            }
            
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public  string MOBILE_VENDOR_NAME {
                [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                get {
                    if (this.IsMOBILE_VENDOR_NAMENull()) {
                        return null;
                    }
                    else {
                        return ((string)(this[this.y7si8wMysR.MOBILE_VENDOR_NAMEColumn]));
                    }
                }
                [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                set {
                    this[this.y7si8wMysR.MOBILE_VENDOR_NAMEColumn] = value;
                }
            }
            
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public  string EXTEND {
                [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                get {
                    if (this.IsEXTENDNull()) {
                        return null;
                    }
                    else {
                        return ((string)(this[this.y7si8wMysR.EXTENDColumn]));
                    }
                }
                [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
                set {
                    this[this.y7si8wMysR.EXTENDColumn] = value;
                }
            }
            
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsWORK_ORDER_IDNull() {
                return this.IsNull(this.y7si8wMysR.WORK_ORDER_IDColumn);
            }
            
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetWORK_ORDER_IDNull() {
                this[this.y7si8wMysR.WORK_ORDER_IDColumn] = global::System.Convert.DBNull;
            }
            
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsCUST_NONull() {
                return this.IsNull(this.y7si8wMysR.CUST_NOColumn);
            }
            
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetCUST_NONull() {
                this[this.y7si8wMysR.CUST_NOColumn] = global::System.Convert.DBNull;
            }
            
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsCUST_NAMENull() {
                return this.IsNull(this.y7si8wMysR.CUST_NAMEColumn);
            }
            
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetCUST_NAMENull() {
                this[this.y7si8wMysR.CUST_NAMEColumn] = global::System.Convert.DBNull;
            }
            
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public bool IsPAY_NONull() {
                return this.IsNull(this.y7si8wMysR.PAY_NOColumn);
            }
            
            [global::System.Runtime.CompilerServices.MethodImpl(global::System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Data.Design.TypedDataSetGenerator", "4.0.0.0")]
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            public void SetPAY_NONull() {
                this[this.y7si8wMysR.PAY_NOColumn] = global::System.Convert.DBNull;
            }
        }
    }
}

#pragma warning restore 1591
