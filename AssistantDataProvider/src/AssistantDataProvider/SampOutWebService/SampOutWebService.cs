namespace AssistantDataProvider.SampOutWebService
{
    using System.ComponentModel;
    using System.Configuration;
    using System.Threading;
    using System.Web.Services;
    using System.Web.Services.Description;
    using System.Web.Services.Protocols;

    /// <summary>
    /// Client proxy of the SampOutWebService SOAP service (document/literal, wrapped). Every
    /// operation takes one string and returns one string.
    /// </summary>
    [WebServiceBinding(Name = "SampOutWebServiceSoap", Namespace = "http://tempuri.org/")]
    [DesignerCategory("code")]
    public class SampOutWebService : SoapHttpClientProtocol
    {
        private SendOrPostCallback appTransferOperationCompleted;

        private SendOrPostCallback repUnkownModelOperationCompleted;

        private SendOrPostCallback putFlowGiveDataOperationCompleted;

        public event appTransferCompletedEventHandler appTransferCompleted;

        public event repUnkownModelCompletedEventHandler repUnkownModelCompleted;

        public event putFlowGiveDataCompletedEventHandler putFlowGiveDataCompleted;

        /// <summary>
        /// The address comes from the setting SampOutWebServiceUrl, by default the local server.
        /// </summary>
        public SampOutWebService()
        {
            this.Url = ConfigurationManager.AppSettings["SampOutWebServiceUrl"] ?? "http://127.0.0.1:8090/SampOutWebService.asmx";
        }

        [SoapDocumentMethod("http://tempuri.org/getWorkOrderId", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public string getWorkOrderId(string message)
        {
            return (string)this.Invoke("getWorkOrderId", new object[] { message })[0];
        }

        [SoapDocumentMethod("http://tempuri.org/createWorkOrder", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public string createWorkOrder(string message)
        {
            return (string)this.Invoke("createWorkOrder", new object[] { message })[0];
        }

        [SoapDocumentMethod("http://tempuri.org/attemperWorkOrder", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public string attemperWorkOrder(string message)
        {
            return (string)this.Invoke("attemperWorkOrder", new object[] { message })[0];
        }

        [SoapDocumentMethod("http://tempuri.org/createClubMember", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public string createClubMember(string message)
        {
            return (string)this.Invoke("createClubMember", new object[] { message })[0];
        }

        [SoapDocumentMethod("http://tempuri.org/submitWorkOrder", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public string submitWorkOrder(string message)
        {
            return (string)this.Invoke("submitWorkOrder", new object[] { message })[0];
        }

        [SoapDocumentMethod("http://tempuri.org/updateAppDownloadTime", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public string updateAppDownloadTime(string message)
        {
            return (string)this.Invoke("updateAppDownloadTime", new object[] { message })[0];
        }

        [SoapDocumentMethod("http://tempuri.org/dealAppSetupResult", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public string dealAppSetupResult(string message)
        {
            return (string)this.Invoke("dealAppSetupResult", new object[] { message })[0];
        }

        [SoapDocumentMethod("http://tempuri.org/getMmzsData", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public string getMmzsData(string message)
        {
            return (string)this.Invoke("getMmzsData", new object[] { message })[0];
        }

        [SoapDocumentMethod("http://tempuri.org/putMmzsResult", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public string putMmzsResult(string message)
        {
            return (string)this.Invoke("putMmzsResult", new object[] { message })[0];
        }

        [SoapDocumentMethod("http://tempuri.org/getPackageList", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public string getPackageList(string message)
        {
            return (string)this.Invoke("getPackageList", new object[] { message })[0];
        }

        [SoapDocumentMethod("http://tempuri.org/getMobileSynData", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public string getMobileSynData(string message)
        {
            return (string)this.Invoke("getMobileSynData", new object[] { message })[0];
        }

        [SoapDocumentMethod("http://tempuri.org/putFlowGiveData", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public string putFlowGiveData(string message)
        {
            return (string)this.Invoke("putFlowGiveData", new object[] { message })[0];
        }

        [SoapDocumentMethod("http://tempuri.org/putFlowGiveClickData", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public string putFlowGiveClickData(string message)
        {
            return (string)this.Invoke("putFlowGiveClickData", new object[] { message })[0];
        }

        [SoapDocumentMethod("http://tempuri.org/getMobileModel", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public string getMobileModel(string message)
        {
            return (string)this.Invoke("getMobileModel", new object[] { message })[0];
        }

        [SoapDocumentMethod("http://tempuri.org/appTransfer", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public string appTransfer(string message)
        {
            return (string)this.Invoke("appTransfer", new object[] { message })[0];
        }

        /// <summary>
        /// Starts appTransfer; the reply arrives through appTransferCompleted.
        /// </summary>
        public void appTransferAsync(string message)
        {
            if (this.appTransferOperationCompleted == null)
            {
                this.appTransferOperationCompleted = new SendOrPostCallback(this.OnappTransferOperationCompleted);
            }
            this.InvokeAsync("appTransfer", new object[] { message }, this.appTransferOperationCompleted, null);
        }

        private void OnappTransferOperationCompleted(object arg)
        {
            if (this.appTransferCompleted != null)
            {
                InvokeCompletedEventArgs invokeArgs = (InvokeCompletedEventArgs)arg;
                this.appTransferCompleted(this, new appTransferCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        [SoapDocumentMethod("http://tempuri.org/repUnkownModel", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public string repUnkownModel(string message)
        {
            return (string)this.Invoke("repUnkownModel", new object[] { message })[0];
        }

        /// <summary>
        /// Starts repUnkownModel; the reply arrives through repUnkownModelCompleted.
        /// </summary>
        public void repUnkownModelAsync(string message)
        {
            if (this.repUnkownModelOperationCompleted == null)
            {
                this.repUnkownModelOperationCompleted = new SendOrPostCallback(this.OnrepUnkownModelOperationCompleted);
            }
            this.InvokeAsync("repUnkownModel", new object[] { message }, this.repUnkownModelOperationCompleted, null);
        }

        private void OnrepUnkownModelOperationCompleted(object arg)
        {
            if (this.repUnkownModelCompleted != null)
            {
                InvokeCompletedEventArgs invokeArgs = (InvokeCompletedEventArgs)arg;
                this.repUnkownModelCompleted(this, new repUnkownModelCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }

        /// <summary>
        /// Starts putFlowGiveData; the reply arrives through putFlowGiveDataCompleted.
        /// </summary>
        public void putFlowGiveDataAsync(string message)
        {
            if (this.putFlowGiveDataOperationCompleted == null)
            {
                this.putFlowGiveDataOperationCompleted = new SendOrPostCallback(this.OnputFlowGiveDataOperationCompleted);
            }
            this.InvokeAsync("putFlowGiveData", new object[] { message }, this.putFlowGiveDataOperationCompleted, null);
        }

        private void OnputFlowGiveDataOperationCompleted(object arg)
        {
            if (this.putFlowGiveDataCompleted != null)
            {
                InvokeCompletedEventArgs invokeArgs = (InvokeCompletedEventArgs)arg;
                this.putFlowGiveDataCompleted(this, new putFlowGiveDataCompletedEventArgs(invokeArgs.Results, invokeArgs.Error, invokeArgs.Cancelled, invokeArgs.UserState));
            }
        }
    }

    public delegate void appTransferCompletedEventHandler(object sender, appTransferCompletedEventArgs e);

    public delegate void repUnkownModelCompletedEventHandler(object sender, repUnkownModelCompletedEventArgs e);

    public delegate void putFlowGiveDataCompletedEventHandler(object sender, putFlowGiveDataCompletedEventArgs e);
}
