// Stand-in for the Unity engine: namespaces that the game's scripts only import (no members used); one tiny type each so the `using` compiles.
namespace UnityEngine.Rendering
{
    /// <summary>Only here so `using UnityEngine.Rendering;` (BoardManager) compiles.</summary>
    public enum ShadowCastingMode { Off, On }
}

namespace UnityEngine.Analytics
{
    /// <summary>Only here so `using UnityEngine.Analytics;` (SellMonsterPopup) compiles.</summary>
    public enum AnalyticsResult { Ok }
}

namespace UnityEngine.Purchasing
{
    /// <summary>Only here so `using UnityEngine.Purchasing;` (IAPmanager) compiles.</summary>
    public enum PurchaseProcessingResult { Complete, Pending }
}
