/*
 * Downloads a workflow definition from a tenant's page-data HTTP API and builds it into a tree of
 * WorkflowProcessModel shapes inside a WFContext. It then answers which shapes a user reaches
 * next. Publishing downloads the tree and sends it to the WorkflowManager actor. Reads ask that
 * actor for the stored context and publish on demand when the actor reports it missing. loadPage
 * turns each page's shapes into children of a parent shape, wires links from connector lines,
 * picks the first child and recurses into sub-pages. findNextActiveShapes walks that structure
 * into first children, along links and back up to parents, until it meets shapes that have an
 * activity type.
 */
namespace IXNEVAN.SSP.Module.SelfService.Services.Workflow
{
    using Akka.Actor;
    using IXNEVAN.SSP.Common;
    using IXNEVAN.SSP.Common.Logging;
    using IXNEVAN.SSP.Module.SelfService.Integration.Actors;
    using IXNEVAN.SSP.Module.SelfService.Integration.Actors.Workflow;
    using IXNEVAN.SSP.Module.SelfService.Integration.Commands;
    using IXNEVAN.SSP.Module.SelfService.Integration.Commands.Workflow;
    using MongoDB.Bson;
    using Newtonsoft.Json;
    using System;
    using Akka.Pattern;
    using AkkaHelper;
    using IXNEVAN.SSP.Model;
    using System.Collections.Generic;
    using System.Data;

    using System.DirectoryServices.AccountManagement;

    using System.IO;
    using System.Linq;
    using System.Net;
    using System.Security.Cryptography;
    using System.Text;
    using System.Web;
    using System.Threading;
    using System.Net.Http;

    /// <summary>
    /// Shapes are found by guid in context.AllProcesses, and every lookup uses SingleOrDefault, so
    /// a guid that appears twice across the loaded pages throws instead of being picked.
    /// </summary>
    public class WorkflowService : AbstractWorkflowService, IWorkflowService
    {
        public WorkflowService()
        {
        }

        /// <summary>
        /// Returns the very instance it is given, so any change made through the result is also
        /// seen through the argument.
        /// </summary>
        private WFContext copyWFContext(WFContext old)
        {
            return old;
        }

        // Static
        public static void PublishProcess(string id, string tenantKey)
        {
            // Runs the download on a new thread so the caller returns at once; because
            // PublishProcessRun catches everything, failures are only logged and never reach the
            // caller.
            Thread thread = new Thread(() => PublishProcessRun(id, tenantKey));
            thread.Start();
        }
       /// <summary>
       /// Builds a fresh context from the remote pages and hands it to the WorkflowManager actor
       /// under the workflow id; also called synchronously by LoadWorkflow when the actor has no
       /// entry.
       /// </summary>
       public static void PublishProcessRun(string id, string tenantKey)
        {
            try
            {
                WorkflowService wfs = new WorkflowService();
                WFContext wc = wfs.DownloadWorkflow(id, tenantKey);

                // Tell does not wait for a reply, so the upsert may still be in flight when this
                // method returns.
                ActorSystemRefs.WorkflowManager.Tell(new UpsertWorkflowCmd(id, wc));
            }
            catch (Exception ex)
            {
                // Errors from the tenant lookup, the token or the HTTP download end here, so
                // LoadWorkflow just queries again and throws only after its attempts run out.
                Logger.Error("Error in PublishProcessRun", ex);
            }
        }
        // End static

        private WFContext LoadWorkflow(string pageGuid, string tenantKey)
        {
            // At most three queries: for example NotFound, then publish, then OK on the second
            // pass returns that context; three results other than OK end in the exception below.
            for (var i = 0; i < 3; i++)
            {
                // AskSync blocks this thread until the actor answers with a QueryWorkflowResult.
                QueryWorkflowResult qwr = ActorSystemRefs.WorkflowManager.AskSync<QueryWorkflowResult>(new QueryWorkflowCmd(pageGuid));

                if (qwr.Status == QueryWorkflowResult.StatusEnum.OK)
                {
                    return qwr.QueryResult;
                }
                else
                if (qwr.Status == QueryWorkflowResult.StatusEnum.NotFound)
                {
                    // Only NotFound triggers a synchronous re-download; any other status that is
                    // not OK simply moves on to the next attempt.
                    PublishProcessRun(pageGuid, tenantKey);
                }
            }
            throw new Exception("Can not load workflow: " + pageGuid);
        }

        private WFContext DownloadWorkflow(string pageGuid, string tenantKey)
        {
            // The tenant object supplies the tenant guid and the base URL for page requests; the
            // token gained from it is kept on the context and sent with every page request.
            TenantObject tento = getTenantObject(tenantKey);
            WFContext context = new WFContext();

            context.authToken = getToken(tento);
            context.tenantGuid = tento.tenantGuid;
            string baseUrl = tento.baseUrl;

            context.topProcess = new WorkflowProcessModel();
            // Level 0 marks the top page; loadPage adds the shapes it finds as children of the
            // empty top process and recurses into any sub-pages.
            loadPage(context, pageGuid, context.topProcess, 0, baseUrl);
            return context;
        }

        public WorkflowProcessModelWithParent LoadProcess(string documentType, string workflowGuid, string processGuid, string tenantKey)
        {
            WFContext context = LoadWorkflow(workflowGuid, tenantKey);

            // With no process guid the caller gets the top process, with no parent set.
            if (string.IsNullOrEmpty(processGuid))
            {
                return new WorkflowProcessModelWithParent() { Process = context.topProcess };
            }

            // An unknown guid leaves both Process and Parent null in the result rather than
            // throwing.
            WorkflowProcessModel process = context.AllProcesses.Where(c => c.guid == processGuid).SingleOrDefault();
            WorkflowProcessModel parent = null;
            if (process != null)
            {
                // Parent holds the parent's guid, so the parent object is found again in
                // AllProcesses; shapes on the top page point to the top process's guid.
                parent = context.AllProcesses.Where(c => c.guid == process.Parent).SingleOrDefault();
            }

            return new WorkflowProcessModelWithParent() { Process = process, Parent = parent };
        }

        /// <summary>
        /// A shape counts as an activity when it has any non-empty ActivityType, taken from
        /// descriptionType or itemType in loadPage.
        /// </summary>
        private bool isActive(WorkflowProcessModel currentShape)
        {
            if (!String.IsNullOrEmpty(currentShape.ActivityType))
            {
                return true;
            }
            return false;
        }

        WorkflowProcessModel[] findNextActiveShapes(WFContext context,string currentShapeGuid, bool allowSelf, bool allowChildren)
        {
            // An unknown guid gives a null shape; the overload below then fails on it and its
            // catch returns null.
            WorkflowProcessModel currentShape = context.AllProcesses.Where(p => p.guid == currentShapeGuid).SingleOrDefault();
            return findNextActiveShapes(context, currentShape, allowSelf, allowChildren);
        }

        /// <summary>
        /// Rules are tried in order: the shape itself if allowed and active, then its first child,
        /// then all links, then its single link, then the parent. For example, top has first child
        /// A, A has no type and first child C, which is active: from top this returns [C]. From C,
        /// with no children or links, it climbs to A without self or children and follows A's link
        /// to B.
        /// </summary>
        WorkflowProcessModel[] findNextActiveShapes(WFContext context, WorkflowProcessModel currentShape, bool allowSelf, bool allowChildren)
        {
            try
            {
                System.Console.WriteLine("currentShape:" + currentShape.visibleTitle + " of type " + currentShape.ActivityType);
                // allowSelf is false for the shape the search starts from, so the current step is
                // never returned as its own next step.
                if (allowSelf && isActive(currentShape))
                {
                    return new WorkflowProcessModel[] { currentShape };
                }

                // The else below belongs to this test, so a shape entered with allowChildren and a
                // first child is searched only through its children, never its links.
                if (allowChildren && currentShape.FirstChild != null)
                {
                    var ret = findNextActiveShapes(context, currentShape.FirstChild, true, true);
                    return ret;
                }
                else
                if (currentShape.Links.Count > 1)
                {
                    // Several outgoing links mean a branch: results from every branch are merged,
                    // and branches that give null add nothing.
                    List<WorkflowProcessModel> retValues = new List<WorkflowProcessModel>();
                    foreach (string i in currentShape.Links)
                    {
                        var r = findNextActiveShapes(context, i, true, true);
                        if (r != null)
                        {
                            retValues.AddRange(r);
                        }
                    }
                    return retValues.ToArray();
                }
                else
                if (currentShape.Links.Count == 1)
                {
                    // Links is used here as an ordered collection, and each link target is looked
                    // up again by guid through the other overload.
                    return findNextActiveShapes(context, currentShape.Links.ElementAt(0), true, true);
                }
                else
                if (currentShape.Parent != null)
                {
                    // Climbing with both flags false skips the parent itself and its children,
                    // which have already been passed, and goes on along the parent's own links or
                    // further up.
                    return findNextActiveShapes(context, currentShape.Parent, false, false);
                }

                // Null means nothing follows: no links and no parent, as at the end of the top
                // process.
                return null;
            }
            catch (Exception c)
            {
                // Any exception during the walk, such as a link guid missing from AllProcesses,
                // ends the whole search with null.
                return null;
            }
        }




        /// <summary>
        /// Returns each next active shape paired with its parent object; an empty array means
        /// nothing follows, and null means the given shape guid was unknown.
        /// </summary>
        public WorkflowProcessModelWithParent[] LoadNextProcess(string documentType, string workflowGuid, string tenantKey, string shapeGuid = null)
        {
            List<WorkflowProcessModelWithParent> ret = new List<WorkflowProcessModelWithParent>();


            WFContext context = LoadWorkflow(workflowGuid, tenantKey);
            WorkflowProcessModel[] nextProcess = null;
            WorkflowProcessModel currentShape = null;
            // Without a shape guid the search starts at the top process and, because self is not
            // allowed, descends to its first active shape.
            if (String.IsNullOrEmpty(shapeGuid))
            {
                currentShape = context.topProcess;
                nextProcess = findNextActiveShapes(context, currentShape, false, true);
            }
            else
            {
                currentShape = context.AllProcesses.Where(c => c.guid == shapeGuid).SingleOrDefault();
                if (currentShape == null)
                {
                    return null;
                }
                nextProcess = findNextActiveShapes(context, currentShape.guid, false, true);
            }
            // findNextActiveShapes may return null, which becomes an empty array rather than null
            // here.
            if (nextProcess != null)
            {
                foreach (WorkflowProcessModel process in nextProcess)
                {
                    // A parent that is not in AllProcesses, such as the top process, comes back as
                    // null here.
                    WorkflowProcessModel parentxyz = context.AllProcesses.Where(c => c.guid == process.Parent).SingleOrDefault();

                    ret.Add(new WorkflowProcessModelWithParent()
                    {
                        Parent = parentxyz,
                        Process = process
                    });
                }
            }
            return ret.ToArray();
        }


        #region Workflow Download
        /// <summary>
        /// Returns the raw JSON text of one page, or null when no auth token is set or the reply is
        /// not 200 OK.
        /// </summary>
        private string getPage(string pageGuid, string authToken, string tenantGuid, string baseUrl)
        {
            string getPageResult = null;
            if (!String.IsNullOrEmpty(authToken))
            {
                System.Console.WriteLine("Retrieving page...");
                // The page guid is sent both as "name" and as "sp"; the token travels inside the
                // body, not in a header.
                var cmd = new BsonDocument {
                    { "c", tenantGuid },
                    { "name", pageGuid },
                    { "sp", pageGuid },
                    { "eur", false },
                    { "fl", true },
                    { "pmToken", authToken }
                    };
                // BsonDocument.ToString produces the document's JSON form, which is sent UTF-8
                // encoded as the request body.
                var jsonDataBytes = System.Text.Encoding.UTF8.GetBytes(cmd.ToString());

                // The path is appended directly, so baseUrl must already end with a slash.
                string getstring = baseUrl + "api/pagedata/GetPage";
                HttpWebRequest request = WebRequest.Create(getstring) as HttpWebRequest;
                request.Method = "POST";
                request.ContentType = "application/json; charset=utf8;";
            request.ContentLength = jsonDataBytes.Length;
                try
                {
                    var stream = request.GetRequestStream();
                    stream.Write(jsonDataBytes, 0, jsonDataBytes.Length);
                    stream.Close();

                    // GetResponse throws a WebException for error status codes, so those reach the
                    // catch below rather than the status check.
                    using (HttpWebResponse response = request.GetResponse() as HttpWebResponse)
                    {
                        if (response.StatusCode == HttpStatusCode.OK)
                        {
                            using (Stream responseStream = response.GetResponseStream())
                            using (StreamReader reader = new StreamReader(responseStream))
                                getPageResult = reader.ReadToEnd();
                        }
                    }
                }
                catch (Exception e)
                {
                    Console.WriteLine(e.Message);
                    // The message goes to the console and the exception is rethrown, leaving
                    // DownloadWorkflow and PublishProcessRun to handle it.
                    throw;
                }
            }
            return getPageResult;
        }

        /// <summary>
        /// Drops only shapes whose isLine flag is true; shapes without the flag are kept.
        /// </summary>
        private bool isGoodShape(BsonDocument shape)
        {
            if (shape.Contains("isLine"))
                if (shape["isLine"].AsBoolean)
                    return false;


            return true;
        }

        /// <summary>
        /// Two passes over the page's shapes: the first builds models and adds them under parent
        /// and to context.AllProcesses, and the second turns connector lines into links. Then the
        /// first child is chosen and sub-pages are loaded with the shape that owns them as their
        /// parent.
        /// </summary>
        private void loadPage(WFContext context, string pageGuid, WorkflowProcessModel parent, int level, string baseUrl)
        {
            string textPage = getPage(pageGuid, context.authToken, context.tenantGuid, baseUrl);

            // An empty page, a missing token or a page without a shapes array adds nothing to
            // parent.
            if (String.IsNullOrEmpty(textPage))
                return;

            BsonDocument getPageResult = BsonDocument.Parse(textPage);

            if (getPageResult == null)
                return;

            if (!getPageResult.Contains("shapes"))
            {
                return;
            }

            if (getPageResult.Contains("shapes") && getPageResult["shapes"].IsBsonArray)
            {
                System.Console.WriteLine("\nListing shapes from page '{0}': ", getPageResult["guid"]);
                // Cast is lazy, so the shapes array is walked again for each pass below.
                var shapesArray = getPageResult["shapes"].AsBsonArray.Cast<BsonDocument>();

                List<WorkflowProcessModel> shapeMetadataBag = new List<WorkflowProcessModel>();
                foreach (BsonDocument shape in shapesArray.Where(s => isGoodShape(s)))
                {
                    bool goodShape = false;

                    // Shapes with no properties are skipped, so lines cannot link to them later.
                    if (!shape.Contains("properties"))
                    {
                        System.Console.WriteLine("\nShape missing properties.");
                        continue;
                    }

                    WorkflowProcessModel metadata = new WorkflowProcessModel();
                    metadata.guid = shape["guid"].ToString();
                    // Parent stores the guid, not the object, and LoadProcess and LoadNextProcess
                    // resolve it through AllProcesses.
                    metadata.Parent = parent.guid;
                    BsonDocument properties = shape["properties"].AsBsonDocument;
                    if (properties.Contains("external"))
                    {
                        var props = properties["external"].AsBsonDocument;
                        if (props.Contains("descriptionType"))
                        {
                            metadata.ActivityType = props["descriptionType"].ToString();
                            // Comment shapes are dropped before anything is added, so they never
                            // appear in the tree.
                            if ("comment".Equals(metadata.ActivityType))
                            {
                                // skip comments
                                continue;
                            }
                        }

                        if (props.Contains("descriptionBody"))
                        {
                            metadata.rowBody = props["descriptionBody"].ToString();
                        }

                        if (props.Contains("descriptionTitle"))
                        {
                            metadata.title = props["descriptionTitle"].ToString();
                        }
                        if (props.Contains("itemSubject"))
                        {
                            metadata.subject = props["itemSubject"].ToString();
                        }
                        if (props.Contains("itemFrom"))
                        {
                            metadata.from = props["itemFrom"].ToString();
                        }
                        if (props.Contains("itemTo"))
                        {
                            metadata.AddTo(props["itemTo"].ToString());
                        }
                        if (props.Contains("itemCc"))
                        {
                            metadata.AddCc(props["itemCc"].ToString());
                        }
                        if (props.Contains("itemBcc"))
                        {
                            metadata.AddBcc(props["itemBcc"].ToString());
                        }
                        if (props.Contains("itemBody"))
                        {
                            // An itemBody replaces any descriptionBody: rowBody is cleared and the
                            // text goes to body.
                            metadata.rowBody = "";
                            metadata.body = props["itemBody"].ToString();
                        }
                        if (props.Contains("itemType"))
                        {
                            // Read after descriptionType, so when both exist itemType wins as the
                            // activity type.
                            metadata.ActivityType = props["itemType"].ToString();
                        }
                        if (props.Contains("itemEndCondition"))
                        {
                            metadata.endCondition = props["itemEndCondition"].ToString();
                        }

                        if (props.Contains("itemContinueCondition"))
                        {
                            metadata.continueCondition = props["itemContinueCondition"].ToString();
                        }
                    }

                    if (properties.Contains("titles"))
                    {
                        // Only the "se" entry of titles is read for the visible title.
                        metadata.visibleTitle = properties["titles"]["se"].ToString();

                        // An untitled shape is kept only when its type is start, end, halt or
                        // debug; every other untitled shape is skipped.
                        if (String.IsNullOrEmpty(metadata.visibleTitle))
                        {
                            if ("start".Equals(metadata.ActivityType))
                            {
                            }
                            else
                            if ("end".Equals(metadata.ActivityType))
                            {
                            }
                            else
                            if ("halt".Equals(metadata.ActivityType))
                            {
                            }
                            else
                            if ("debug".Equals(metadata.ActivityType))
                            {
                            }
                            else
                            {
                                // Ignore all other untitled shapes
                                continue;
                            }
                        }
                    }
                    else
                    {
                        metadata.visibleTitle = "missing";
                    }
                    System.Console.WriteLine(" --> "+ metadata.visibleTitle);
                    // A pageInstanceGuid marks this shape as a container whose inner page is
                    // loaded further down.
                    if (shape.Contains("pageInstanceGuid"))
                    {
                        metadata.childPage = shape["pageInstanceGuid"].ToString();
                    }

                    metadata.parseBody();



                    parent.Children.Add(metadata);
                    context.AllProcesses.Add(metadata);

                    goodShape = true;
                }

                int weirdLineCount = 0;
                // Any shape with points is treated as a connector; it links only when both ends
                // were kept, and AllProcesses includes shapes from pages loaded earlier.
                foreach (BsonDocument wlone in shapesArray.Where(s => s.Contains("points")))
                {

                    if (wlone.Contains("toShapeGuid") && wlone.Contains("fromShapeGuid"))
                    {
                        String toShapeGuid = wlone["toShapeGuid"].ToString();
                        String fromShapeGuid = wlone["fromShapeGuid"].ToString();

                        var fromId = context.AllProcesses.Where(m => m.guid == fromShapeGuid).SingleOrDefault();
                        var toId = context.AllProcesses.Where(m => m.guid == toShapeGuid).SingleOrDefault();
                        if (fromId != null && toId != null)
                        {
                            fromId.Links.Add(toId.guid);
                            weirdLineCount++;
                            // InsideChain means the shape has an incoming link, so it cannot be a
                            // first child.
                            toId.InsideChain = true;
                        }
                    }
                }
                if (parent.Children.Count() > 0)
                {
                    // These queries are deferred and count again after the links below are added.
                    var unchainedChildren1 = parent.Children.Where(c1 => c1.InsideChain == false);
                    var chainedChildren1 = parent.Children.Where(c1 => c1.InsideChain);
                    // More than one shape without an incoming link means the page has no single
                    // start.
                    if (unchainedChildren1.Count() > 1)
                    {
                        if (chainedChildren1.Count() > 0)
                        {
                            // With some links already present the page is left as it is and only a
                            // console warning is printed.
                            System.Console.WriteLine("!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!! VERY BIG PROBLEM 1 !!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!");
                        }
                        else
                        {
                            // With no links at all, children are chained in guid order: children
                            // "b", "a" and "c" become a→b→c, with b and c marked InsideChain.
                            var unchainedChildren2 = parent.Children.OrderBy(c1 => c1.guid);
                            for (var i = 1; i < unchainedChildren2.Count(); i++)
                            {
                                var current = unchainedChildren2.ElementAt(i - 1);
                                var next = unchainedChildren2.ElementAt(i);
                                next.InsideChain = true;
                                current.Links.Add(next.guid);
                            }
                        }
                    }

                    // The first child without an incoming link becomes the entry point that
                    // findNextActiveShapes enters through FirstChild.
                    var realFirst = parent.Children.Where(c1 => c1.InsideChain == false).FirstOrDefault();
                    if (realFirst != null)
                    {
                        parent.FirstChild = realFirst.guid;
                    }

                    // Still more than one unlinked child after chaining is only reported;
                    // FirstChild keeps the first one found.
                    if (parent.Children.Where(c1 => c1.InsideChain == false).Count() > 1)
                    {
                        System.Console.WriteLine("!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!! VERY BIG PROBLEM 2 !!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!!");
                    }


                    // Children that own a sub-page are loaded after the whole page is wired, so
                    // their link order is already known.
                    var innerCharts = parent.Children.Where(c1 => !String.IsNullOrEmpty(c1.childPage)).ToList();
                    if (innerCharts.Count > 0)
                    {
                        // Numbering starts from an unlinked container; if every container has an
                        // incoming link, no sub-page is loaded.
                        var returnShape = innerCharts.Where(s => s.InsideChain == false).FirstOrDefault();
                        if (returnShape != null)
                        {
                            // Gives each container reachable from the start its distance along the
                            // links, so that sub-pages load in flow order.
                            setChainIndex(context, returnShape, 0);
                            foreach (WorkflowProcessModel child in innerCharts.OrderBy(c2 => c2.ChainIndex))
                            {
                                // Recursion adds the sub-page's shapes under this container, so
                                // the context tree grows one level per nested page.
                                loadPage(context, child.childPage, child, level + 1, baseUrl);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Depth-first walk along Links that sets ChainIndex to the distance from the start shape:
        /// for A→B→C this gives 0, 1 and 2. The shared usedShapes list stops cycles, and a shape
        /// reachable by two paths keeps the index from the path walked first.
        /// </summary>
        private void setChainIndex(WFContext context, WorkflowProcessModel shape, int index, List<string> usedShapes = null)
        {
            if (usedShapes == null)
                usedShapes = new List<string>();

            shape.ChainIndex = index;
            usedShapes.Add(shape.guid);

            {
                foreach (var child in shape.Links)
                {
                    // Already visited guids are skipped, so a link back to an earlier shape does
                    // not recurse forever or renumber it.
                    if (!usedShapes.Contains(child))
                    {
                        var childShape = context.AllProcesses.Where(p => p.guid == child).SingleOrDefault();
                        setChainIndex(context, childShape, index + 1, usedShapes);
                    }
                }
            }
        }

        static Dictionary<string, WFContext> dict = new Dictionary<string, WFContext>();
        #endregion
    }
}
