/*
 * Enums for StoreKit download states, explicitly numbered zero to five, and for transaction
 * states.
 */
using UnityEngine;

public enum StoreKitDownloadState
{
    Waiting = 0,
    Active = 1,
    Paused = 2,
    Finished = 3,
    Failed = 4,
    Cancelled = 5
}

public enum StoreKitTransactionState
{
    Purchasing, Purchased, Failed, Restored, Deferred
}
