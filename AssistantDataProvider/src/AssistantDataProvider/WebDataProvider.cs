/*
 * Turns typed request objects into calls on a SampOut web service proxy and turns the replies back
 * into typed response objects. Each call gets a fresh proxy from createWebServiceProxy, configured
 * from the singleton's URL and timeout fields. The request is sent as req.ToString() passed
 * through UtilitySingleton's encStringPlusBase64 or encStringPlusBase64AndHeader, and the reply is
 * run through decStringPlusBase64 and parsed with BaseRsp.FromString. Most synchronous methods
 * report failure as a null return rather than an exception once the proxy exists. Asynchronous
 * variants run on the thread pool or a dedicated thread, either by repeating a synchronous call or
 * through the proxy's event-based calls, and report through callbacks.
 */
using AssistantDataProvider.SampOutWebService;
using AssistantDataProvider.WorkOrderWebService;
using Crypto;
using Logger;
using System;
using System.Net;
using System.Runtime.CompilerServices;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Web.Services.Protocols;
using WebDataType;

namespace AssistantDataProvider
{
    /// <summary>
    /// Shared through GetInstance, so the URL and timeout fields set on that instance apply to
    /// every proxy it creates afterwards.
    /// </summary>
    public class WebDataProvider
    {
        /// <summary>
        /// Created lazily by GetInstance on first use.
        /// </summary>
        private static WebDataProvider m_instance = null;

        /// <summary>
        /// Milliseconds passed as the waitTime window to doTaskAsync. The club member, create_order
        /// and complete_order flows all use it, not only club work orders.
        /// </summary>
        private const long SUBMIT_CLUB_WORKORDER_TIMEOUT = 60000; //俱乐部工单提交超时时间  20130402 30 秒 -update 2013-04-22 from 30s to 60s

        //WEBSERVICE_PROXY
        private static WebProxy m_webServiceProxy;

        #region development evn
        /// <summary>
        /// When null, getProxyImpl leaves the proxy's own default Url in place. It is read at each
        /// proxy creation, so a change affects later calls only.
        /// </summary>
        public string SampOutWebServiceUrl = null;
        public string WorkOrderWebServiceUrl = null;
        #endregion 
        /// <summary>
        /// Milliseconds copied into each proxy's Timeout when the proxy is created, so it bounds
        /// each single web service call, not a whole retry sequence.
        /// </summary>
        public int ServiceTimeout = 30000;

        /// <summary>
        /// Callback type for create_order. It receives the CreateOrderRsp, or null when either
        /// stage fails.
        /// </summary>
        public delegate void OnCreateOrderComplete(CreateOrderRsp rsp);

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static WebDataProvider GetInstance()
        {
            // The null check and assignment are not locked, so the first call is expected to
            // happen before threads race for the instance.
            if (m_instance == null)
            {
                // Process-wide setting, made once alongside the first instance: later HTTP
                // requests stop sending an Expect: 100-continue header and send the body without
                // first waiting for the server's interim reply.
                ServicePointManager.Expect100Continue = false;

                m_instance = new WebDataProvider();
            }

            return m_instance;
        }

        /// <summary>
        /// Read each time a proxy is built, so ServiceTimeout changes take effect on the next
        /// proxy.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private int getServiceTimeout()
        {
            return this.ServiceTimeout;
        }

        /// <summary>
        /// Unit of work for doTaskAsync. A null return means "not done yet, try again".
        /// </summary>
        private delegate BaseRsp RspTask();

        /// <summary>
        /// Runs task on a thread-pool thread up to 10 times and returns immediately to the caller.
        /// onTaskDone is invoked exactly once on that worker thread with the last result, which may
        /// be null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void doTaskAsync(RspTask task, RspCallback onTaskDone, long waitTime)
        {
            ThreadPool.QueueUserWorkItem((o) =>
            {
                BaseRsp rsp = null;
                int startTime = Environment.TickCount;
                // The loop stops early on the first non-null result. It also stops once the
                // elapsed time exceeds waitTime, whichever comes first.
                for (int i = 0; i < 10; ++i)
                {
                    rsp = task();
                    // Elapsed time is checked only after an attempt finishes, so one slow attempt
                    // can overrun the window. With waitTime 60000 and attempts that each take the
                    // full 30000 ms timeout, the check fails at 30000 and at 60000 (not greater)
                    // and stops after the third attempt at about 90000 ms.
                    if (rsp != null || Environment.TickCount - startTime > waitTime)
                    {
                        break;
                    }
                }
                // Called even when every attempt returned null, so callbacks must handle a null
                // response.
                onTaskDone(rsp);
            });
        }

        /// <summary>
        /// Completion callback for doTaskAsync, always given the final, possibly null, response.
        /// </summary>
        private delegate void RspCallback(BaseRsp rsp);

        #region 获取工单号（20101203）
        /// <summary>
        /// Requests a work order id using the default TerminalState.ORDER_APPLY_DOWNLOAD_SAMP open
        /// type. This is the overload create_order's parameterless call binds to.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public GetWorkOrderIdRsp getWorkOrderId()
        {
            return getWorkOrderId(TerminalState.ORDER_APPLY_DOWNLOAD_SAMP);
        }

        /// <summary>
        /// A null or empty flag falls back to the same default open type as getWorkOrderId().
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public GetWorkOrderIdRsp GetWorkOrderIdWithFlag(string flag)
        {
            if (string.IsNullOrEmpty(flag))
            {
                return getWorkOrderId(TerminalState.ORDER_APPLY_DOWNLOAD_SAMP);
            }
            else
            {
                return getWorkOrderId(flag);
            }
        }

        /// <summary>
        /// Sends GetWorkOrderIdReq built from openType. It returns the parsed response, or null on
        /// an empty reply or any exception.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private GetWorkOrderIdRsp getWorkOrderId(string openType = "SAMP")
        {
            GetWorkOrderIdReq req = new GetWorkOrderIdReq(openType);
            GetWorkOrderIdRsp rsp = null;

            // The proxy is created outside the try, so a failure to build one after
            // createWebServiceProxy's five attempts propagates to the caller instead of yielding
            // null.
            using (SampOutWebService.SampOutWebService proxy = createWebServiceProxy())
            {
                try
                {
                    // This call encodes with encStringPlusBase64, without the header variant that
                    // createWorkOrder and attemperWorkOrder use.
                    string str = UtilitySingleton.GetInstance().decStringPlusBase64(proxy.getWorkOrderId(UtilitySingleton.GetInstance().encStringPlusBase64(req.ToString())));

                    if (!string.IsNullOrEmpty(str))
                    {
                        rsp = (GetWorkOrderIdRsp)GetWorkOrderIdRsp.FromString(typeof(GetWorkOrderIdRsp), str);
                    }
                }
                catch (Exception)
                {
                }
            }            

            return rsp;
        }
        #endregion

        #region 生成正式订单号
        /// <summary>
        /// Submits a locally enriched order through createWorkOrder. It returns the parsed
        /// CreateOrderRsp, or null on an empty reply or an exception.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public CreateOrderRsp createOrderWithLocalInfo(CreateOrderReqWithLocalInfo req)
        {
            CreateOrderRsp rsp = null;
            string str = null;

            using (SampOutWebService.SampOutWebService sampOutWebService = createWebServiceProxy())
            {
                try
                {
                    // The header-adding encoder is used for createWorkOrder here and in
                    // createOrder, so both paths send the same envelope shape.
                    str = UtilitySingleton.GetInstance().decStringPlusBase64(sampOutWebService.createWorkOrder(UtilitySingleton.GetInstance().encStringPlusBase64AndHeader(req.ToString())));
                    if (!string.IsNullOrEmpty(str))
                    {
                        rsp = (CreateOrderRsp)CreateOrderRsp.FromString(typeof(CreateOrderRsp), str);
                    }
                }
                catch (Exception e)
                {
                    // The full request text is logged so the failed order can be reconstructed
                    // from the log.
                    Logger.Logger.GetLogger(this).Error(string.Format("failed to complete createWorkOrder operation; CreateOrderReq:\n{0}", req.ToString()), e);
                }
            }

            return rsp;
        }
        #endregion

        #region 工单受理 20101202
        /// <summary>
        /// Sends the order to attemperWorkOrder and returns the reply as a plain BaseRsp. It
        /// returns null on an empty reply or a caught exception.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public BaseRsp commitOrderWithLocalInfo(AttempOrderReqWithLocalInfo req)
        {
            BaseRsp rsp = null;
            string str = null;

            using (SampOutWebService.SampOutWebService sampOutWebService = createWebServiceProxy())
            {
                try
                {
                    // The response is not checked for ERROR_ID here; callers must inspect the
                    // returned BaseRsp themselves.
                    str = UtilitySingleton.GetInstance().decStringPlusBase64(sampOutWebService.attemperWorkOrder(UtilitySingleton.GetInstance().encStringPlusBase64AndHeader(req.ToString())));
                    if (!string.IsNullOrEmpty(str))
                    {
                        rsp = BaseRsp.FromString(typeof(BaseRsp), str);
                    }
                }
                catch (Exception e)
                {
                    Logger.Logger.GetLogger(this).Error(string.Format("failed to complete attemperWorkOrder operation; req: {0}", req.ToString()), e);
                }
            }

            return rsp;
        }
        #endregion        

        #region 建立俱乐部会员请求20101202
        /// <summary>
        /// Fire-and-forget wrapper: the synchronous call is repeated through doTaskAsync while it
        /// returns null, within the 60000 ms window. onComplete then receives the last result.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void createClubMemberAsync(string workOrderId, string mobileNum, string custName, OnCreateClubMemberComplete onComplete)
        {
            // Each retry builds a new proxy and a new request, because createClubMemberSync does
            // both per call.
            doTaskAsync(
                delegate()
                {
                    return createClubMemberSync(workOrderId, mobileNum, custName);
                },
                delegate(BaseRsp o)
                {
                    onComplete(o);
                },
                SUBMIT_CLUB_WORKORDER_TIMEOUT
                );
        }

        public delegate void OnCreateClubMemberComplete(BaseRsp rsp);

        /// <summary>
        /// Returns the parsed reply, or null on an empty reply or any exception. A null result
        /// makes createClubMemberAsync try again.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public BaseRsp createClubMemberSync(string workOrderId, string mobileNum, string custName)
        {
            using (SampOutWebService.SampOutWebService sampOutWebService = createWebServiceProxy())
            {
                try
                {
                    CreateClubMemberReq req = new CreateClubMemberReq(workOrderId, mobileNum, custName);
                    // Encoded without the header variant, unlike the work order submission calls.
                    string encStr = UtilitySingleton.GetInstance().encStringPlusBase64(req.ToString());
                    string rspStr = UtilitySingleton.GetInstance().decStringPlusBase64(sampOutWebService.createClubMember(encStr));
                    if (!string.IsNullOrEmpty(rspStr))
                    {
                        BaseRsp rsp = BaseRsp.FromString(typeof(BaseRsp), rspStr);

                        return rsp;
                    }

                    return null;
                }
                catch (Exception e)
                {
                    return null;
                }                             
            }            
        }
        #endregion

        #region 添加工单日志信息 20101202
        /// <summary>
        /// Chains two retried stages: first a work order id is fetched, then the order is uploaded
        /// under that id. Each stage gets its own doTaskAsync window of
        /// SUBMIT_CLUB_WORKORDER_TIMEOUT, so the whole flow can take more than one window.
        /// on_complete is called exactly once on a thread-pool thread.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void create_order(OrderInfo order_info, OnCreateOrderComplete on_complete)
        {
            doTaskAsync(
                delegate()
                {
                    // Binds to the public parameterless overload, so the open type is
                    // TerminalState.ORDER_APPLY_DOWNLOAD_SAMP.
                    return getWorkOrderId();
                },
                delegate(BaseRsp o)
                {
                    // Null here means every attempt of the first stage failed, and the second
                    // stage is skipped.
                    if (o != null)
                    {
                        GetWorkOrderIdRsp rsp = o as GetWorkOrderIdRsp;
                        string orderId = rsp.WORK_ORDER_ID;

                        // The second stage starts from the first stage's worker thread and
                        // completes independently; the outer callback has already returned by
                        // then.
                        doTaskAsync(
                            delegate()
                            {
                                // createOrder returns null unless the server answers success or
                                // work-order-exists. Any other error code therefore causes another
                                // attempt within the window.
                                BaseRsp innerO = createOrder(order_info, orderId);
                                return innerO;
                            },
                            delegate(BaseRsp innerO)
                            {
                                CreateOrderRsp orderRsp = null;

                                // The as-cast leaves orderRsp null if the result isn't a
                                // CreateOrderRsp, so on_complete sees null rather than an invalid
                                // cast.
                                if (innerO != null)
                                {
                                    orderRsp = innerO as CreateOrderRsp;
                                }

                                on_complete(orderRsp);                                
                            },
                            SUBMIT_CLUB_WORKORDER_TIMEOUT
                        );                 

                    }
                    else
                    {
                        on_complete(null);
                    }
                },
                SUBMIT_CLUB_WORKORDER_TIMEOUT
                );
        }

        /// <summary>
        /// Reports completion as a bool: true only when the final response's ERROR_ID equals
        /// TerminalState.ERROR_ID_SUCCEED. A null response or any other code gives false.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void complete_order(string orderId, string oper_user_id, OnCompleteOrderComplete onComplete)
        {
            doTaskAsync(
                delegate()
                {
                    // completeOrder returns a response for any non-null reply, so a server error
                    // code ends the retries at once. Only null results from exceptions or missing
                    // replies are retried.
                    return completeOrder(orderId, oper_user_id);
                },
                delegate(BaseRsp o)
                {
                    bool ret = false;
                    if (o != null)
                    {
                        BaseRsp rsp = (BaseRsp)o;
                        // A CompareTo result of 0 is used as an equality test against the success
                        // code.
                        if (rsp.ERROR_ID.CompareTo(TerminalState.ERROR_ID_SUCCEED)==0)
                        {
                            ret = true;
                        }
                    }
                    onComplete(ret);
                },
                SUBMIT_CLUB_WORKORDER_TIMEOUT
                );
        }

        public delegate void OnCompleteOrderComplete(bool rsp);

        #endregion

        #region 处理终端请求：包括：申请/提交/完成 （MOD-20101202）
        /// <summary>
        /// Submits a FullOrder through submitWorkOrder and returns the parsed BaseRsp. It returns
        /// null on an empty reply or a logged exception.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public BaseRsp SubmitWorkOrder(FullOrder order)
        {
            BaseRsp rsp = null;
            using (SampOutWebService.SampOutWebService proxy = createWebServiceProxy())
            {
                try
                {
                    // Encoded without the header variant.
                    string str = UtilitySingleton.GetInstance().decStringPlusBase64(proxy.submitWorkOrder(UtilitySingleton.GetInstance().encStringPlusBase64(order.ToString())));
                    if (!string.IsNullOrEmpty(str))
                    {
                        rsp = BaseRsp.FromString(typeof(BaseRsp), str);
                    }
                }
                catch (Exception e)
                {
                    Logger.Logger.GetLogger(this).Error("失败调用 SubmitWorkOrder(FullOrder order) 方法： " + e);
                }
            }

            return rsp;
        }

        #endregion

        #region 上传工单信息20101202
        /// <summary>
        /// Uploads orderInfo under an already obtained orderId. It returns the response only when
        /// ERROR_ID is success or work-order-exists, so an upload repeated after an earlier partial
        /// success still counts as done; every other outcome returns null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public CreateOrderRsp createOrder(OrderInfo orderInfo, string orderId)
        {
            CreateOrderRsp rsp = null;
            using (SampOutWebService.SampOutWebService proxy = createWebServiceProxy())
            {
                try
                {
                    // The id is set after construction, so it takes precedence over whatever
                    // CreateOrderReq derives from orderInfo.
                    CreateOrderReq req = new CreateOrderReq(orderInfo);
                    req.WORK_ORDER_ID = orderId;
                    string str = UtilitySingleton.GetInstance().decStringPlusBase64(proxy.createWorkOrder(UtilitySingleton.GetInstance().encStringPlusBase64AndHeader(req.ToString())));
                    if (!string.IsNullOrEmpty(str))
                    {
                        CreateOrderRsp orderRsp = (CreateOrderRsp)BaseRsp.FromString(typeof(CreateOrderRsp), str);
                        if (orderRsp != null)
                        {
                            // Both codes are accepted: ERROR_ID_SUCCEED for a new order and
                            // ERROR_ID_WORKORDER_EXIST for one the server already holds. Other
                            // codes fall through and leave rsp null without logging.
                            if (orderRsp.ERROR_ID.CompareTo(TerminalState.ERROR_ID_SUCCEED) == 0 || orderRsp.ERROR_ID.CompareTo(TerminalState.ERROR_ID_WORKORDER_EXIST) == 0)
                            {
                                rsp = orderRsp;
                            }
                        }
                    }
                    else
                    {
                        // Logged only for an empty or null decoded reply, not for a rejected error
                        // code.
                        Logger.Logger.GetLogger(this).Error("failed to complete createWorkOrder operation ");
                    }
                }
                catch (Exception e)
                {
                    Logger.Logger.GetLogger(this).Error("exception occoured :", e);
                }
            }            

            return rsp;
        }
        #endregion        

        #region 提交工单竣工信息（RENAME  -20101202）
        /// <summary>
        /// Marks the order through attemperWorkOrder with a fixed WORK_ORDER_STATE and returns the
        /// reply unfiltered. It returns null only when no reply could be decoded or an exception
        /// occurred.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public BaseRsp completeOrder(string orderId, string oper_user_id)
        {
            BaseRsp rsp = null;

            using (SampOutWebService.SampOutWebService proxy = createWebServiceProxy())
            {
                try
                {
                    AttempOrderReq req = new AttempOrderReq();

                    req.WORK_ORDER_ID = orderId;
                    req.OPER_USER_ID = oper_user_id;
                    req.WORK_ORDER_STATE = 51;

                    string str = UtilitySingleton.GetInstance().decStringPlusBase64(proxy.attemperWorkOrder(UtilitySingleton.GetInstance().encStringPlusBase64AndHeader(req.ToString())));

                    // Only null counts as failure here; an empty decoded string still goes to
                    // FromString, unlike the IsNullOrEmpty checks elsewhere.
                    if (str != null)
                    {
                        return (BaseRsp)BaseRsp.FromString(typeof(BaseRsp), str);
                    }
                    else
                    {
                        Logger.Logger.GetLogger(this).Error("failed to complete createWorkOrder operation ");
                    }
                }
                catch (Exception e)
                {
                    Logger.Logger.GetLogger(this).Error("exception occoured :", e);
                }
            }           

            return rsp;
        }
        #endregion        

        #region 上传手机信息到平台记录（20101205）
        /// <summary>
        /// Synchronous report through updateAppDownloadTime. It returns the parsed BaseRsp, or null
        /// on an empty reply or a logged exception.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public BaseRsp UpdateDlTime(UpdateAppDlTimeReq req)
        {
            BaseRsp rsp = null;
            string str = null;

            using (SampOutWebService.SampOutWebService sampOutWebService = createWebServiceProxy())
            {
                try
                {                    
                    // The request is sent once; UpdateDlTimeAsync is the variant that retries.
                    str = UtilitySingleton.GetInstance().decStringPlusBase64(sampOutWebService.updateAppDownloadTime(UtilitySingleton.GetInstance().encStringPlusBase64AndHeader(req.ToString())));
                    if (!string.IsNullOrEmpty(str))
                    {
                        rsp = BaseRsp.FromString(typeof(BaseRsp), str);
                    }                    
                }
                catch (Exception e)
                {
                    Logger.Logger.GetLogger(this).Error(string.Format("UpdateDlTime failed; UpdateAppDlTimeReq: \n{0}", req.ToString()), e);
                }
            }

            return rsp;        
        }

        /// <summary>
        /// Runs the report on a new dedicated thread with no completion callback, so the caller
        /// never learns the outcome. Threads from new Thread are foreground by default and can keep
        /// the process alive until the retries finish.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void UpdateDlTimeAsync(WebDataType.UpdateAppDlTimeReq req)
        {
            new Thread(delegate()
            {
                using (SampOutWebService.SampOutWebService proxy = createWebServiceProxy())
                {
                    // The post-decrement condition gives at most 5 attempts: the loop runs while
                    // retryTimes is 5, 4, 3, 2, 1.
                    int retryTimes = 5;
                    bool isOK = false;
                    while (retryTimes-- > 0 && !isOK)
                    {
                        try
                        {
                            BaseRsp rsp = null;
                            // One proxy is reused across all attempts. Exceptions are swallowed
                            // and simply consume an attempt.
                            string str = UtilitySingleton.GetInstance().decStringPlusBase64(proxy.updateAppDownloadTime(UtilitySingleton.GetInstance().encStringPlusBase64AndHeader(req.ToString())));
                            rsp = WebDataType.BaseRsp.FromString(typeof(WebDataType.BaseRsp), str);
                            // The == here is string equality on ERROR_ID. Any non-success reply
                            // also consumes an attempt, so the loop stops only on success or after
                            // five tries.
                            if (rsp != null && rsp.ERROR_ID == WebDataType.TerminalState.ERROR_ID_SUCCEED)
                            {
                                isOK = true;
                            }
                        }
                        catch (Exception)
                        {

                        }
                    }
                }

            }).Start();
        }


        #endregion

        #region 上传手机信息到平台记录（20110623）
        /// <summary>
        /// Synchronous report through dealAppSetupResult. It returns the parsed BaseRsp, or null on
        /// an empty reply or a logged exception.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public BaseRsp StatisticsAppInstall(StatisticsAppInstallReq req)
        {
            BaseRsp rsp = null;
            string str = null;

            using (SampOutWebService.SampOutWebService sampOutWebService = createWebServiceProxy())
            {
                try
                {
                    // Header-adding encoder, matching the other app-report call.
                    str = UtilitySingleton.GetInstance().decStringPlusBase64(sampOutWebService.dealAppSetupResult(UtilitySingleton.GetInstance().encStringPlusBase64AndHeader(req.ToString())));
                    if (!string.IsNullOrEmpty(str))
                    {
                        rsp = BaseRsp.FromString(typeof(BaseRsp), str);
                    }
                }
                catch (Exception e)
                {
                    Logger.Logger.GetLogger(this).Error(string.Format("StatisticsAppInstall failed; UpdateAppDlTimeReq: \n{0}", req.ToString()), e);
                }
            }

            return rsp;
        }

        /// <summary>
        /// Same retry scheme as UpdateDlTimeAsync: a dedicated thread, one shared proxy, and up to
        /// 5 attempts that stop on ERROR_ID_SUCCEED, with no result reported.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void StatisticsAppInstallAsync(WebDataType.StatisticsAppInstallReq req)
        {
            new Thread(delegate()
            {
                using (SampOutWebService.SampOutWebService proxy = createWebServiceProxy())
                {
                    int retryTimes = 5;
                    bool isOK = false;
                    // Example: two exceptions followed by a success reply use three of the five
                    // attempts and end the thread.
                    while (retryTimes-- > 0 && !isOK)
                    {
                        try
                        {
                            BaseRsp rsp = null;
                            string str = UtilitySingleton.GetInstance().decStringPlusBase64(proxy.dealAppSetupResult(UtilitySingleton.GetInstance().encStringPlusBase64AndHeader(req.ToString())));
                            rsp = WebDataType.BaseRsp.FromString(typeof(WebDataType.BaseRsp), str);
                            if (rsp != null && rsp.ERROR_ID == WebDataType.TerminalState.ERROR_ID_SUCCEED)
                            {
                                isOK = true;
                            }
                        }
                        catch (Exception)
                        {

                        }
                    }
                }

            }).Start();
        }
        #endregion

        #region 咪咕门户工单
        /// <summary>
        /// Fetches order data through getMmzsData and returns it typed as MMOrderRsp. Any exception
        /// returns null without logging.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public MMOrderRsp GetMmzsData(MMOrderReq req)
        {
            using (SampOutWebService.SampOutWebService proxy = createWebServiceProxy())
            {
                try
                {
                    // Encoded without the header variant.
                    string rspStr = UtilitySingleton.GetInstance().decStringPlusBase64(proxy.getMmzsData(UtilitySingleton.GetInstance().encStringPlusBase64(req.ToString())));
                    // The as-cast yields null if FromString produced some other BaseRsp type, so
                    // callers get null rather than a cast exception.
                    MMOrderRsp rsp = BaseRsp.FromString(typeof(MMOrderRsp), rspStr) as MMOrderRsp;
                    return rsp;
                }
                catch (Exception e)
                {
                    return null;
                }
            }            
        }

        /// <summary>
        /// Sends a result through putMmzsResult. It returns the parsed BaseRsp, or null on any
        /// exception, with nothing logged.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public BaseRsp PutMmzsResult(MMOrderResultReq req)
        {
            using (SampOutWebService.SampOutWebService proxy = createWebServiceProxy())
            {
                try
                {
                    // Encoded without the header variant.
                    string rspStr = UtilitySingleton.GetInstance().decStringPlusBase64(proxy.putMmzsResult(UtilitySingleton.GetInstance().encStringPlusBase64(req.ToString())));
                    BaseRsp rsp = BaseRsp.FromString(typeof(BaseRsp), rspStr);
                    return rsp;
                }
                catch (Exception e)
                {
                    return null;
                }                
            }
        }
        #endregion

        #region 获取手机信息, 与WebService交互 20101208

        /// <summary>
        /// 更新数据包信息
        /// </summary>
        /// <param name="modelId"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public BaseRsp getUpdatePackageRsp(string modelId)
        {
            // Only MODEL_ID is set on the request.
            GetUpdatePackageReq req = new GetUpdatePackageReq();
            req.MODEL_ID = modelId;

            BaseRsp rsp = null;
            using (SampOutWebService.SampOutWebService proxy = createWebServiceProxy())
            {
                try
                {
                    // Two-pass parse: the reply is read once as BaseRsp to get ERROR_ID, and only
                    // on success is the same string parsed again as GetUpdatePackageRsp. The
                    // caller gets the typed reply on success, the plain BaseRsp carrying the error
                    // code otherwise, or null.
                    BaseRsp tempRsp = null;
                    string s = UtilitySingleton.GetInstance().decStringPlusBase64(proxy.getPackageList(UtilitySingleton.GetInstance().encStringPlusBase64AndHeader(req.ToString())));
                    tempRsp = WebDataType.BaseRsp.FromString(typeof(WebDataType.BaseRsp), s);
                    if (tempRsp != null)
                    {
                        rsp = tempRsp;
                        // If the typed re-parse returns null, rsp stays the plain BaseRsp, so a
                        // success code does not guarantee a GetUpdatePackageRsp.
                        if (tempRsp.ERROR_ID.CompareTo(TerminalState.ERROR_ID_SUCCEED) == 0)
                        {
                            GetUpdatePackageRsp r = WebDataType.BaseRsp.FromString(typeof(GetUpdatePackageRsp), s) as GetUpdatePackageRsp;
                            if (r != null)
                            {
                                rsp = r;
                            }
                        }
                    }                    
                    // Both this return and the one after the using block hand back rsp; the outer
                    // one is reached only after a caught exception, with whatever rsp held by
                    // then.
                    return rsp;
                }
                catch (Exception e)
                {
                    Logger.Logger.GetLogger(this).Error("getPackageList failed", e);
                }
            }

            return rsp;
        }

        /// <summary>
        /// 从数据服务器获取手机信息
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public PhoneInfo getCommonAndroidPhoneInfo()
        {
            // Passes a null USB id, so the request carries no USB_ID, and
            // TerminalState.UNAVAILABLE_USB_ID as the modelName argument.
            return getPhoneInfo(null, TerminalState.UNAVAILABLE_USB_ID);
        }

        /// <summary>
        /// 从数据服务器获取phone信息
        /// </summary>
        /// <param name="usbId"></param>
        /// <param name="modelName"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public PhoneInfo getPhoneInfo(string usbId, string modelName)
        {
            // Maps the raw getMobileModel reply to a PhoneInfo. A success reply with a phone list
            // is converted, two error codes map to the fixed PhoneInfo sentinels, and everything
            // else returns null.
            GetMobileModelRsp getMobileModelRsp = null;
            // Any exception inside the web call is already caught in getPhoneInfoRaw, which then
            // returns null, so this only needs to handle a null or parsed response.
            BaseRsp rsp = getPhoneInfoRaw(usbId, modelName);
            Logger.Logger.GetLogger(this).Info(string.Format("getPhoneInfo success ,USBID = {0} , MODELNAME = {1}, RESPONSE = {2}",usbId == null ? "null":usbId,modelName == null ? "null":modelName,rsp == null? "null":rsp.ToString()));

            //如果返回值是null,或者返回值不是成功,或者返回的是BASERSP,移动设备大类列表为空,
            //则说明操作失败就是返回默认的手机信息
            if (rsp != null && rsp.ERROR_ID.CompareTo(TerminalState.ERROR_ID_SUCCEED) == 0 && rsp is GetMobileModelRsp)
            {
                // Reached only when the reply is a success and was re-parsed as GetMobileModelRsp
                // in getPhoneInfoRaw. If MOBILE_PHONE_LIST is null, the else-if branches are
                // skipped and the method returns null.
                getMobileModelRsp = (GetMobileModelRsp)rsp;
                if (getMobileModelRsp.MOBILE_PHONE_LIST != null)
                {
                    return PhoneInfo.createPhoneInfo(getMobileModelRsp);
                }
            }
            else if (rsp != null && rsp.ERROR_ID.CompareTo(TerminalState.ERROR_ID_NOTSUPPORT_MOBILE) == 0)
            {
                return PhoneInfo.NOT_SUPPORTED_PHONEINFO;
            }
            else if (rsp != null && rsp.ERROR_ID.CompareTo(TerminalState.ERROR_ID_EXCEPTION) == 0)
            {
                return PhoneInfo.EXCEPTION_PHONEINFO;
            }
            // Reached for a null response, an error code other than the two sentinel codes, a
            // success reply that stayed a plain BaseRsp, or a success reply with a null
            // MOBILE_PHONE_LIST.
            return null;
        }

        /// <summary>
        /// 获取手机同步数据对比表
        /// </summary>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public BaseRsp getMobileSyncData()
        {
            // Returns GetMobileDatasetRsp on a success reply, the plain BaseRsp with its error
            // code otherwise, or null when the call fails.
            BaseRsp rsp = null;
            using (SampOutWebService.SampOutWebService proxy = createWebServiceProxy())
            {
                try
                {
                    // The request argument is sent as-is, without passing through either encoder.
                    string s = UtilitySingleton.GetInstance().decStringPlusBase64(proxy.getMobileSynData(""));
                    if (s != null)
                    {
                        BaseRsp tempRsp = WebDataType.BaseRsp.FromString(typeof(WebDataType.BaseRsp), s);
                        if (tempRsp != null)
                        {
                            rsp = tempRsp;
                            // Same two-pass parse as getUpdatePackageRsp; a null typed re-parse
                            // leaves the plain BaseRsp in rsp.
                            if (tempRsp.ERROR_ID.CompareTo(TerminalState.ERROR_ID_SUCCEED) == 0)
                            {
                                GetMobileDatasetRsp contrastRsp = WebDataType.BaseRsp.FromString(typeof(GetMobileDatasetRsp), s) as GetMobileDatasetRsp;
                                if (contrastRsp != null)
                                {
                                    rsp = contrastRsp;
                                }
                            }
                        }
                    }                    
                }
                catch (Exception e)
                {
                    Logger.Logger.GetLogger(this).Error("获取手机同步数据对比表失败:" + e);
                }
            }

            return rsp;
        }
        #endregion

        /// <summary>
        /// Callback for queryAppTranferAsync. It receives an AppTransferRsp on success, a plain
        /// BaseRsp on an error code, or null.
        /// </summary>
        public  delegate void OnQueryAppTransferCompleteDelegate(BaseRsp rsp);

        #region async call interface

        /// <summary>
        /// Returns at once; the thread-pool work item starts the proxy's event-based call, and
        /// onComplete runs when that call finishes.
        /// </summary>
        public void queryAppTranferAsync(AppTransferReq req, OnQueryAppTransferCompleteDelegate onComplete)
        {
            ThreadPool.QueueUserWorkItem(delegate(object o)
            {
                // Not wrapped in using, since the proxy must outlive this work item until its
                // completion event fires.
                SampOutWebService.SampOutWebService proxy = createWebServiceProxy();

                // The handler is attached before appTransferAsync starts, so the completion event
                // cannot fire before a handler exists.
                proxy.appTransferCompleted += new appTransferCompletedEventHandler(delegate(object sender, appTransferCompletedEventArgs e)
                {
                    BaseRsp rsp_s = null;
                    if (e.Error == null)
                    {
                        string s = UtilitySingleton.GetInstance().decStringPlusBase64(e.Result);
                        if (s != null)
                        {
                            BaseRsp tempRsp = WebDataType.BaseRsp.FromString(typeof(WebDataType.BaseRsp), s);
                            if (tempRsp != null)
                            {
                                rsp_s = tempRsp;
                                if (tempRsp.ERROR_ID.CompareTo(TerminalState.ERROR_ID_SUCCEED) == 0)
                                {
                                    AppTransferRsp rspTemp = (AppTransferRsp)WebDataType.BaseRsp.FromString(typeof(AppTransferRsp), s);
                                    if (rspTemp != null)
                                    {
                                        rsp_s = rspTemp;
                                    }
                                }
                            }
                        }
                    }
                    // Called in every outcome, including transport errors reported through
                    // e.Error, which leave rsp_s null.
                    onComplete(rsp_s);
                });
                // Encoded with the header variant.
                string str = UtilitySingleton.GetInstance().encStringPlusBase64AndHeader(req.ToString());
                proxy.appTransferAsync(str);
            });
        }

        /// <summary>
        /// Callback for RepUnknownModelAsync, true only on an ERROR_ID_SUCCEED reply.
        /// </summary>
        public delegate void onRepUnknownModelCompleteDelegate(bool isSucceed);

        /// <summary>
        /// Event-based report through repUnkownModel. Errors, undecodable replies and non-success
        /// codes all reach onComplete as false.
        /// </summary>
        public void RepUnknownModelAsync(RepUnkownModelReq req, onRepUnknownModelCompleteDelegate onComplete)
        {
            ThreadPool.QueueUserWorkItem(delegate(object o)
            {
                SampOutWebService.SampOutWebService proxy = createWebServiceProxy();

                // Subscribed before the async call starts, for the same reason as in
                // queryAppTranferAsync.
                proxy.repUnkownModelCompleted += new repUnkownModelCompletedEventHandler(delegate(object sender, repUnkownModelCompletedEventArgs e)
                {
                    bool isSucceed = false;
                    if (e.Error == null)
                    {
                        string rspStr = UtilitySingleton.GetInstance().decStringPlusBase64(e.Result);
                        if (rspStr != null)
                        {
                            BaseRsp rsp = WebDataType.BaseRsp.FromString(typeof(WebDataType.BaseRsp), rspStr);
                            if (rsp != null && rsp.ERROR_ID.CompareTo(TerminalState.ERROR_ID_SUCCEED) == 0)
                            {
                                isSucceed = true;
                            }
                        }
                    }                    
                    // Always invoked exactly once per call, from the completion event.
                    onComplete(isSucceed);
                });
                string str = UtilitySingleton.GetInstance().encStringPlusBase64AndHeader(req.ToString());
                proxy.repUnkownModelAsync(str);
            });
        }

        /// <summary>
        /// Event-based variant of PutFlowGiveData that reports a bool instead of the response: true
        /// only when the reply's ERROR_ID equals ERROR_ID_SUCCEED.
        /// </summary>
        public void PutFlowGiveDataAsync(PutFlowGiveDataReq req, Action<bool> onComplete)
        {
            ThreadPool.QueueUserWorkItem(delegate(object o)
            {
                SampOutWebService.SampOutWebService proxy = createWebServiceProxy();

                proxy.putFlowGiveDataCompleted += new putFlowGiveDataCompletedEventHandler(delegate(object sender, putFlowGiveDataCompletedEventArgs e)
                {
                    bool isSucceed = false;
                    if (e.Error == null)
                    {
                        string rspStr = UtilitySingleton.GetInstance().decStringPlusBase64(e.Result);
                        if (rspStr != null)
                        {
                            BaseRsp rsp = WebDataType.BaseRsp.FromString(typeof(WebDataType.BaseRsp), rspStr);
                            if (rsp != null && rsp.ERROR_ID.CompareTo(TerminalState.ERROR_ID_SUCCEED) == 0)
                            {
                                isSucceed = true;
                            }
                        }
                    }
                    onComplete(isSucceed);
                });
                // Encoded without the header variant, matching the synchronous PutFlowGiveData.
                string str = UtilitySingleton.GetInstance().encStringPlusBase64(req.ToString());
                proxy.putFlowGiveDataAsync(str);
            });
        }

        #endregion


        /// <summary>
        /// Synchronous report through putFlowGiveData. It returns the parsed BaseRsp, or null on
        /// any exception, with nothing logged.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public BaseRsp PutFlowGiveData(PutFlowGiveDataReq req)
        {
            using (SampOutWebService.SampOutWebService proxy = createWebServiceProxy())
            {
                try
                {
                    string rspStr = UtilitySingleton.GetInstance().decStringPlusBase64(proxy.putFlowGiveData(UtilitySingleton.GetInstance().encStringPlusBase64(req.ToString())));
                    BaseRsp rsp = BaseRsp.FromString(typeof(BaseRsp), rspStr);
                    return rsp;
                }
                catch (Exception)
                {
                    return null;
                }
            }
        }

        //流量赠送数据埋点,点击上报
        [MethodImpl(MethodImplOptions.NoInlining)]
        public BaseRsp PutFlowClickData(PutFlowClickDataReq req)
        {

            // Same shape as PutFlowGiveData but calls putFlowGiveClickData; any exception returns
            // null.
            using (SampOutWebService.SampOutWebService proxy = createWebServiceProxy())
            {
                try
                {
                    // Encoded without the header variant.
                    string rspStr = UtilitySingleton.GetInstance().decStringPlusBase64(proxy.putFlowGiveClickData(UtilitySingleton.GetInstance().encStringPlusBase64(req.ToString())));
                    BaseRsp rsp = BaseRsp.FromString(typeof(BaseRsp), rspStr);
                    return rsp;
                }
                catch (Exception e)
                {
                    return null;
                }
            }
        }


        #region [websevice统一创建]

        /// <summary>
        /// Tries getProxyImpl up to 5 times (retries 5 down to 1) and logs each exception message.
        /// It throws only after all five attempts fail, so every caller that builds its proxy
        /// outside a try sees this exception.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private SampOutWebService.SampOutWebService createWebServiceProxy()
        {
            int retries = 5;
            while (retries-- > 0)
            {
                try
                {
                    return getProxyImpl();
                }
                catch (Exception e)
                {
                    Logger.Logger.GetLogger(this).Error("Exceptioned occoured:" + e.Message);
                }
            }

            // Thrown from the proxy-creation expression of each using statement, which sits
            // outside the callers' try blocks.
            throw new Exception("failed to create service proxy");
        }

        /// <summary>
        /// Builds one SampOut proxy, applying the optional URL override and the current
        /// ServiceTimeout.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private SampOutWebService.SampOutWebService getProxyImpl()
        {
            SampOutWebService.SampOutWebService proxy = new SampOutWebService.SampOutWebService();
            // A null field keeps the proxy's built-in endpoint.
            if (this.SampOutWebServiceUrl != null)
            {
                proxy.Url = this.SampOutWebServiceUrl;
            }
            // Applied per proxy, so the timeout in force is whatever ServiceTimeout held when the
            // proxy was created.
            proxy.Timeout = getServiceTimeout();
            return proxy;
        }

        //orderinfo类型的工单        
        [MethodImpl(MethodImplOptions.NoInlining)]
        private WorkOrderWebService.WorkOrderWebService getWorkorderProxy()
        {
            // Same configuration pattern as getProxyImpl, using WorkOrderWebServiceUrl, but
            // without the retry wrapper of createWebServiceProxy.
            WorkOrderWebService.WorkOrderWebService proxy = new WorkOrderWebService.WorkOrderWebService();
            if (this.WorkOrderWebServiceUrl != null)
            {
                proxy.Url = this.WorkOrderWebServiceUrl;
            }

            proxy.Timeout = getServiceTimeout();
            return proxy;
        }

        #endregion        

        #region workorder webservice api returns adapter

        /// <summary>
        /// sampoutwebservice:getMobileModel adapter
        /// </summary>
        /// <param name="usbId"></param>
        /// <param name="modelName"></param>
        /// <returns></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private BaseRsp getPhoneInfoRaw(string usbId, string modelName)
        {
            // USB_ID and MOBILE_NAME are set only when non-null, leaving GetMobileModelReq's own
            // defaults for missing values.
            GetMobileModelReq req = new GetMobileModelReq();
            if (usbId != null)
            {
                req.USB_ID = usbId;
            }

            if (modelName != null)
            {
                req.MOBILE_NAME = modelName;
            }

            // RUN_SYSTEM is filled from Tools.CheckWinVersion.getOSInfo() on every call and may be
            // rewritten below before sending.
            req.RUN_SYSTEM = Tools.CheckWinVersion.getOSInfo();

            BaseRsp rsp = null;
            using (SampOutWebService.SampOutWebService proxy = createWebServiceProxy())
            {
                try
                {
                    //检测到为64位系统
                    //64位win7系统标识有(x64)标识
                    //在Ie中的x64是区分大小写的
                    //当遇到64位系统传递给数据服务器的时需要将EN字符串中的(x64)字符
                    //替换为(amd64)字符
                    BaseRsp tempRsp = null;
                    string s = string.Empty;
                    // Contains and Replace are ordinal and case-sensitive, so only the exact
                    // "(x64)" is rewritten; "Windows 7 (x64)" would be sent as "Windows 7
                    // (amd64)", while "(X64)" would pass through unchanged.
                    if (req.RUN_SYSTEM.Contains("(x64)"))
                    {
                        req.RUN_SYSTEM = req.RUN_SYSTEM.Replace("(x64)", "(amd64)");
                        s = UtilitySingleton.GetInstance().decStringPlusBase64(proxy.getMobileModel(UtilitySingleton.GetInstance().encStringPlusBase64AndHeader(req.ToString())));
                    }
                    else
                    {
                        s = UtilitySingleton.GetInstance().decStringPlusBase64(proxy.getMobileModel(UtilitySingleton.GetInstance().encStringPlusBase64AndHeader(req.ToString())));
                    }

                    // The decoded reply is logged at debug level before parsing.
                    Logger.Logger.GetLogger(this).DebugFormat("getMobileModel rsp:\n{0}", s);
                    // First pass reads the reply as BaseRsp for its ERROR_ID; getPhoneInfo relies
                    // on receiving this plain BaseRsp for non-success codes.
                    tempRsp = WebDataType.BaseRsp.FromString(typeof(WebDataType.BaseRsp), s);
                    if (tempRsp != null)
                    {
                        rsp = tempRsp;
                        // Only on success is the same string re-parsed as GetMobileModelRsp; if
                        // that yields null, the plain BaseRsp is kept, and getPhoneInfo then
                        // returns null for it.
                        if (tempRsp.ERROR_ID.CompareTo(TerminalState.ERROR_ID_SUCCEED) == 0)
                        {
                            GetMobileModelRsp r = WebDataType.BaseRsp.FromString(typeof(GetMobileModelRsp), s) as GetMobileModelRsp;
                            if (r != null)
                            {
                                rsp = r;
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    Logger.Logger.GetLogger(this).Error("failed to call Web Service: getMobileModel", e);
                }
            }

            return rsp;
        }
        #endregion
    }
}
