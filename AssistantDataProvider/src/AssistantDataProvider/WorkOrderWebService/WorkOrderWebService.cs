namespace AssistantDataProvider.WorkOrderWebService
{
    using System.ComponentModel;
    using System.Web.Services;
    using System.Web.Services.Protocols;

    /// <summary>
    /// Client proxy of the work-order SOAP service. Only its address and timeout are used.
    /// </summary>
    [WebServiceBinding(Name = "WorkOrderWebServiceSoap", Namespace = "http://tempuri.org/")]
    [DesignerCategory("code")]
    public class WorkOrderWebService : SoapHttpClientProtocol
    {
    }
}
