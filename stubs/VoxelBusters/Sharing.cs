// Stand-in for the VoxelBusters native share sheet plug-in (not the real plug-in): prints what would be shared, then reports it closed.
using System.Collections.Generic;
using UnityEngine;
using VoxelBusters.NativePlugins;

namespace VoxelBusters.NativePlugins
{
    public enum eShareOptions { }

    public enum eShareResult { CLOSED }

    public class ShareSheet
    {
        public string Text;
        public eShareOptions[] ExcludedShareOptions;
        internal bool screenShot;
        public void AttachScreenShot() { screenShot = true; }
    }

    public class NativeUI
    {
        public void SetPopoverPointAtLastTouchPosition() { }
    }

    public class Sharing
    {
        public delegate void SharingCompletion(eShareResult result);

        public void ShowView(ShareSheet sheet, SharingCompletion onCompletion)
        {
            Engine.output.WriteLine("Share sheet: \"" + sheet.Text + "\"" + (sheet.screenShot ? " with a screenshot" : ""));
            // Completion runs at once with CLOSED here; the plug-in calls it after the native
            // share view closes.
            if (onCompletion != null) onCompletion(eShareResult.CLOSED);
        }
    }
}

public static class NPBinding
{
    public static NativeUI UI { get; } = new NativeUI();
    public static Sharing Sharing { get; } = new Sharing();
}
