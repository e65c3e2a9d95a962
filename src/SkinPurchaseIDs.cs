/*
 * Per-platform store product ids for an item, empty by default.
 */
using System;

[Serializable]
public class SkinPurchaseIDs
{
    public string AndroidPurchaseID = string.Empty;
    public string IOSPurchaseID = string.Empty;
}
