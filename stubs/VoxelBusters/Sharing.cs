// Stand-in for VoxelBusters' native plug-ins (VoxelBusters.NativePlugins), the phone's share sheet,
// not the plug-in itself: showing the sheet is logged, with whether a screenshot is attached.
using System;
using UnityEngine;

namespace VoxelBusters.NativePlugins
{
    public class ShareSheet
    {
        internal bool screenshot;
        public void AttachScreenShot() => screenshot = true;
    }

    public class Sharing
    {
        public void ShowView(ShareSheet sheet, Action onFinish) =>
            Debug.Log("Share sheet shown" + (sheet.screenshot ? " with a screenshot" : ""));
    }

    public static class NPBinding
    {
        public static readonly Sharing Sharing = new Sharing();
    }
}
