using Rhino;

namespace ZenviNia.SolviFen
{
    /// <summary>
    /// Watches the Rhino document on behalf of the plug-in. Code that writes to the document
    /// stops the watcher so its own changes are not taken as the user's, then sets it back.
    /// </summary>
    public class RHINOEventWatcher
    {
        private bool watching;

        public bool IsWatching() { return watching; }
        public void SetWatching(bool watch) { watching = watch; }
        public void StopWatching() { watching = false; }

        /// <summary>
        /// Takes the scales between model and document from the active document's units.
        /// </summary>
        public void updateGlobalTransform()
        {
            if (RhinoDoc.ActiveDoc != null)
                SolviFen.setScales(RhinoDoc.ActiveDoc);
        }
    }
}
