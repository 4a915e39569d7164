/*
 * Sets the plugin up when Grasshopper loads and then controls the order in which its components
 * solve. PriorityLoad registers the tab's short name and symbol and sends document add and remove
 * events to a SolutionWatcher. It also applies scales, starts a Rhino event watcher, and lets
 * loading proceed only if the required Rhino plugin is loaded. SolutionWatcher selects one
 * database per Grasshopper document by RuntimeID. When a solution starts with staged work, it
 * locks the plugin's components into groups, and each later solution end releases one group and
 * schedules another solution until no group is left.
 */
using ZenviNia;
using ZenviNia.SolviFen;
using ZenviNia.GH;
using Grasshopper;
using Grasshopper.GUI;
using Grasshopper.GUI.Canvas;
using Grasshopper.Kernel;
using Grasshopper.Kernel.Data;
using Rhino;
using Rhino.DocObjects;
using Rhino.DocObjects.Tables;
using Rhino.PlugIns;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace ZenviNia.GH
{
    public class ggGHInit : GH_AssemblyPriority
    {
        private static ggGHInit mInstance;
        /// <summary>
        /// Set by the constructor, so it holds the most recently constructed instance.
        /// </summary>
        public static ggGHInit Instance { get => mInstance; private set => mInstance = value; }
        /// <summary>
        /// One watcher per init object; its constructor also stores itself in
        /// SolutionWatcher.sm_cb.
        /// </summary>
        internal SolutionWatcher SolutionHandler = new SolutionWatcher();
        internal bool IsInitialized = false, PriorityLoaded = false;
        // The tab of the components and its panels.
        internal static string tabName = CategoryNames.sm_gh;
        internal static string subCategoryProject = "Project", subCategoryElement = "Element", subCategoryDesign = "Design", subCategoryUtil = "Util", subCategoryMaterial = "Material", subCategoryPoint = "Point";
        internal ggGHSettings settings = new ggGHSettings();
        public ggGHInit()
        {
            // Instance is set before BranoRia is initialised. An existing BranoRia instance is
            // reused; otherwise a new one is made with a null argument.
            Instance = this;
            (BranoRia.Instance ?? new BranoRia(null)).init();
        }
        public override GH_LoadingInstruction PriorityLoad()
        {
            // PriorityLoaded makes the setup below run once; a repeat call proceeds at once.
            if (PriorityLoaded)
                return GH_LoadingInstruction.Proceed;
            PriorityLoaded = true;
            try
            {
                Instances.ComponentServer.AddCategoryShortName(CategoryNames.sm_gh, CategoryNames.sm_ghShortName);
                {
                    string catName = CategoryNames.sm_gh;
                    Instances.ComponentServer.AddCategorySymbolName(catName, 'A');
                }
                GH_DocumentServer docServer = Grasshopper.Instances.DocumentServer;
                if (docServer != null)
                {
                    // Each added document gets its database and solution hooks from
                    // SolutionHandler; each removed one has its data cleared and its database
                    // closed.
                    docServer.DocumentAdded += new GH_DocumentServer.DocumentAddedEventHandler(SolutionHandler.Grasshopper_DocumentAdded);
                    docServer.DocumentRemoved += new GH_DocumentServer.DocumentRemovedEventHandler(SolutionHandler.Grasshopper_DocumentRemoved);
                }
                // Scales are applied only to the Rhino document open at load time.
                if (RhinoDoc.ActiveDoc != null)
                    SolviFen.SolviFen.setScales(RhinoDoc.ActiveDoc);
                // The watcher refreshes the global transform first, then starts watching.
                RHINOEventWatcher wacher = new RHINOEventWatcher();
                wacher.updateGlobalTransform();
                wacher.SetWatching(true);
                Guid pluginId = PluginIds.ID;
                PlugIn.GetInstalledPlugInFolders();
                PlugInInfo yetiPlugin = PlugIn.GetPlugInInfo(pluginId);
                // Loading continues only when the plugin with PluginIds.ID is installed and
                // loaded; otherwise this method aborts.
                if (yetiPlugin != null && yetiPlugin.IsLoaded)
                    return GH_LoadingInstruction.Proceed;
                // Without a user interface the message is skipped, but loading is still aborted.
                if(!Rhino.RhinoApp.IsRunningHeadless)
                {
                    string folder = string.IsNullOrEmpty(GetType().Assembly.Location) ? "" : Path.GetDirectoryName(GetType().Assembly.Location);
                    var message = "The appropriate version of the YETI rhino plugin must be loaded in order to use " + PluginInfo.Name + " components           please install the correct version of YETI and restart Rhino" +
                        "           You can download YETI by clicking here:           " +
                        "             Please download the correct version and restart Rhinoceros 7";
                    ggBasic.printMessage(message + "         Default Installation folder is:" + folder);
                    System.Windows.Forms.MessageBox.Show(message);
                }
                return GH_LoadingInstruction.Abort;
            }
            catch(Exception e)
            {
                // Any exception during setup is shown with its message and stack trace and also
                // ends in Abort.
                MessageBox.Show("An error occurred while loading " + PluginInfo.Name + " components. Please make sure yeti is properly installed and this is the LORVILOR version associated with your yeti version           This is the error message: " + e.Message + "           This is the error stack: " + e.StackTrace);
            }
            return GH_LoadingInstruction.Abort;
        }
    }
    // Session settings of the components: ggLocked is what the last enable or disable of the
    // ggSSI components set.
    internal class ggGHSettings
    {
        internal bool ggLocked;
    }
}

/// <summary>
/// Holds the lock state that the solution start and end handlers of every observed document share.
/// </summary>
class SolutionWatcher
{
    /// <summary>
    /// The most recently constructed watcher.
    /// </summary>
    internal static SolutionWatcher sm_cb = null;
    /// <summary>
    /// mInitialized stays true until the first document is observed, which is when the canvas hook
    /// is attempted.
    /// </summary>
    private bool mInitialized = true, mFirstSolution = false;
    /// <summary>
    /// RuntimeID of the document whose database ggGHUtil has selected; it is compared on each
    /// solution start and canvas change.
    /// </summary>
    internal ulong mRuntimeID = 0;
    /// <summary>
    /// Components locked at a solution start, by group. mLockedComp0 holds import components,
    /// mLockedComp1 first-solve ones, mLockedCompParams the others and mCompLast solve components.
    /// They are released one group per solution in the order 0, 1, params, texts, last.
    /// </summary>
    internal List<GH_Component> mLockedComp0 = new List<GH_Component>();
    internal List<GH_Component> mLockedComp1 = new List<GH_Component>(), mCompLast = new List<GH_Component>(), mLockedCompParams = new List<GH_Component>(), mLockedCompTexts = new List<GH_Component>();
    /// <summary>
    /// mLocked is true from the first lock until a solution end finds every group empty. While it
    /// is true, solution starts neither scan nor lock.
    /// </summary>
    internal bool mLocked = false, mAnyObservers = false, mSolutionObserved = false;
    internal bool mDocumentSolutionObserved = true;
    internal SolutionWatcher()
    {
        sm_cb = this;
    }

    public void Rhino_NewDocument(object sender, DocumentEventArgs e)
    {
        ZenviNia.SolviFen.SolviFen.setScales(e.Document);
    }
    public void Rhino_EndOpenDocument(object sender, DocumentOpenEventArgs e)
    {
        ZenviNia.SolviFen.SolviFen.setScales(e.Document);
    }
    public void Grasshopper_DocumentSolutionStarting(GH_Document doc)
    {
        mSolutionObserved = true;
    }
    public void Grasshopper_DocumentSolutionStart(object sender, GH_SolutionEventArgs e)
    {
        if (!mSolutionObserved)
            Grasshopper_DocumentSolutionStarting(e.Document);
        // A solution in a document other than the current one first switches the database to that
        // document.
        if (e.Document.RuntimeID != mRuntimeID)
            Canvas_DocChangedHandler(e.Document);
        if (!mDocumentSolutionObserved)
            return;
        if (!mLocked)
        {
            bool lockRequired = false;
            mLockedComp0.Clear();
            mLockedComp1.Clear();
            mLockedCompParams.Clear();
            mLockedCompTexts.Clear();
            mCompLast.Clear();
            List<ggGHComp> comps = new List<ggGHComp>();
            List<ggGHComp> paramComps = new List<ggGHComp>();
            List<ggGHComp> stagedComps = new List<ggGHComp>();
            // Only unlocked GH_Component objects that are ggGHComp and not ggGHDecomposeComponent
            // take part.
            foreach (IGH_DocumentObject docObj in e.Document.Objects)
            {
                if (docObj is GH_Component comp && !comp.Locked)
                {
                    ggGHComp ggComp = comp as ggGHComp;
                    if (ggComp != null && !(comp is ggGHDecomposeComponent))
                    {
                        comps.Add(ggComp);
                        // For a component not yet computed, a staged solve component or an import
                        // or first-solve component forces a lock; any other goes to paramComps.
                        if (comp.Phase != GH_SolutionPhase.Computed)
                        {
                            ggGHSolveBase solveComp = comp as ggGHSolveBase;
                            if (solveComp != null && solveComp.IsStaged())
                            {
                                lockRequired = true;
                                stagedComps.Add(solveComp);
                                // continue skips the ggGHStaged check below, so this component is
                                // not added to stagedComps twice.
                                continue;
                            }
                            if (comp is ggGHImportModel || comp is ggGHFirstSolve)
                                lockRequired = true;
                            else
                                paramComps.Add(ggComp);
                        }
                        else
                        {
                            // A computed staged solve component does not force a lock by itself
                            // but still counts as staged.
                            ggGHSolveBase solveComp = comp as ggGHSolveBase;
                            if (solveComp != null && solveComp.IsStaged())
                                stagedComps.Add(ggComp);
                        }
                        if (comp is ggGHStaged)
                            stagedComps.Add(ggComp);
                    }
                }
            }
            // Staged components plus pending ones also need a lock, for example one computed
            // staged solve component and one uncomputed component of another kind.
            if (!lockRequired && stagedComps.Count > 0 && paramComps.Count > 0)
                lockRequired = true;
            // Every scanned component is locked into a group, computed or not, except an import
            // component that is already computed, which stays unlocked.
            if (lockRequired)
            {                        
                foreach (ggGHComp comp in comps)
                {
                    if (!comp.Locked)
                    {
                        if (comp is ggGHImportModel)
                        {
                            if (comp.Phase != GH_SolutionPhase.Computed)
                            {
                                mLockedComp0.Add(comp);
                                comp.Locked = true;
                                mLocked = true;
                            }
                        }
                        else if (comp is ggGHFirstSolve)
                        {
                            mLockedComp1.Add(comp);
                            comp.Locked = true;
                            mLocked = true;
                        }
                        else if(comp is ggGHSolveBase)
                        {
                            mCompLast.Add(comp);
                            comp.Locked = true;
                            mLocked = true;
                        }
                        else
                        {
                            mLockedCompParams.Add(comp);
                            comp.Locked = true;
                            mLocked = true;
                        }
                    }                            
                }
            }
        }
    }
    public void Grasshopper_DocumentSolutionEnding(object sender, GH_SolutionEventArgs e)
    {
        // mode is passed as the ScheduleSolution delay in milliseconds.
        int mode = 0;
        if (!mLocked)
            return;
        // Only the first non-empty group is released, and the scheduled callback expires it.
        // mLocked becomes false only once all five groups are empty.
        if (mLockedComp0.Count > 0)
        {
            bool unlocked = false;
            // Iterates a copy of the group. If none of its members is still locked, the group is
            // dropped and SolutionScheduled runs at once, acting on the next non-empty group.
            foreach (GH_Component comp in mLockedComp0.ToList())
            {
                if (comp.Locked)
                {
                    comp.Locked = false;
                    unlocked = true;
                }
            }
            if (unlocked)
            {
                e.Document.ScheduleSolution(mode, new GH_Document.GH_ScheduleDelegate(SolutionScheduled));
                return;
            }
            mLockedComp0.Clear();
            SolutionScheduled(e.Document);
        }
        else if (mLockedComp1.Count > 0)
        {
            foreach (GH_Component comp in mLockedComp1)
                comp.Locked = false;
            e.Document.ScheduleSolution(mode, new GH_Document.GH_ScheduleDelegate(SolutionScheduled));
        }
        else if (mLockedCompParams.Count > 0)
        {
            foreach (GH_Component comp in mLockedCompParams)
                comp.Locked = false;
            e.Document.ScheduleSolution(mode, new GH_Document.GH_ScheduleDelegate(SolutionScheduled));
        }
        else if (mLockedCompTexts.Count > 0)
        {
            foreach (GH_Component comp in mLockedCompTexts)
                comp.Locked = false;
            e.Document.ScheduleSolution(mode, new GH_Document.GH_ScheduleDelegate(SolutionScheduled));
        }
        else if (mCompLast.Count > 0)
        {
            foreach (GH_Component comp in mCompLast)
                comp.Locked = false;
            e.Document.ScheduleSolution(mode, new GH_Document.GH_ScheduleDelegate(SolutionScheduled));
        }
        else
            mLocked = false;
    }
    /// <summary>
    /// Expires the group the last solution end released, then clears it, so the next solution end
    /// moves to the following group. ExpireSolution(false) marks the group without starting a
    /// solution, because one is already scheduled.
    /// </summary>
    private void SolutionScheduled(GH_Document doc)
    {
        if (mLockedComp0.Count > 0)
        {
            foreach (GH_Component comp in mLockedComp0)
                comp.ExpireSolution(false);
            mLockedComp0.Clear();
        }
        else if (mLockedComp1.Count > 0)
        {
            foreach (GH_Component comp in mLockedComp1)
                comp.ExpireSolution(false);
            mLockedComp1.Clear();
        }
        else if (mLockedCompParams.Count > 0)
        {
            foreach (GH_Component comp in mLockedCompParams)
                comp.ExpireSolution(false);
            mLockedCompParams.Clear();
        }
        else if (mLockedCompTexts.Count > 0)
        {
            foreach (GH_Component comp in mLockedCompTexts)
                comp.ExpireSolution(false);
            mLockedCompTexts.Clear();
        }
        else if (mCompLast.Count > 0)
        {
            foreach (GH_Component comp in mCompLast)
                comp.ExpireSolution(false);
            mCompLast.Clear();
        }
    }
    public void Grasshopper_DocumentAdded(GH_DocumentServer sender, GH_Document doc)
    {
        ggGHSettingsDocObject.FinishOpeningDoc(doc);
        GrasshopperDocObserved(doc);
    }
    /// <summary>
    /// Runs for each added document: it selects that document's database, hooks its solution start
    /// and end, and resets sm_copyFiles. The canvas hook is attempted only on the first call.
    /// </summary>
    internal void GrasshopperDocObserved(GH_Document doc)
    {
        if (mInitialized)
        {
            GH_Canvas canvas = Instances.ActiveCanvas;
            if (canvas != null)
                canvas.DocumentChanged += new GH_Canvas.DocumentChangedEventHandler(Canvas_DocChanged);
            mInitialized = false;
        }
        mRuntimeID = doc.RuntimeID;
        ggGHUtil.changeDatabase(doc.RuntimeID);
        doc.SolutionStart += new GH_Document.SolutionStartEventHandler(Grasshopper_DocumentSolutionStart);
        doc.SolutionEnd += new GH_Document.SolutionEndEventHandler(Grasshopper_DocumentSolutionEnding);
        GH_GGBakeStructure.sm_copyFiles = null;
    }
    public void Grasshopper_DocumentRemoved(GH_DocumentServer sender, GH_Document doc)
    {
        // Data held by the plugin components of a closing document is cleared before that
        // document's database is closed.
        foreach (IGH_DocumentObject docObj in doc.Objects)
        {
            ggGHComp comp = docObj as ggGHComp;
            if (comp != null)
                comp.ClearData();
        }
        ggGHUtil.closeDatabase(doc.RuntimeID);
    }
    public void Canvas_DocChanged(GH_Canvas sender, GH_CanvasDocumentChangedEventArgs e)
    {
        Canvas_DocChangedHandler(e.NewDocument);
    }
    internal void Canvas_DocChangedHandler(GH_Document doc)
    {
        // A null document changes nothing, and the database is switched only when the RuntimeID
        // differs from the current one.
        if (doc != null)
        {
            string name = string.IsNullOrEmpty(doc.FilePath) ? "" : Path.GetFileName(doc.FilePath);
            ulong newID = doc.RuntimeID;
            if (newID != mRuntimeID)
            {
                mRuntimeID = newID;
                ggGHUtil.changeDatabase(newID);
            }
        }
    }
}
