/*
 * Keeps one globally reachable list of SilkThread objects: enabling sets the static instance,
 * disabling empties the list and clears the instance, and callers add, remove and read threads
 * through it.
 */
using UnityEngine;
using System.Collections.Generic;

public class SilkThreadContainer : MonoBehaviour {

    static SilkThreadContainer s_pSingleton = null;
    public static SilkThreadContainer Singleton { get { return s_pSingleton; } }

    List<SilkThread> silk_threads = new List<SilkThread>();


    void OnEnable() {

        if( s_pSingleton != null ) {
            Debug.LogWarning("  WARNING:  redundant silk thread container?");
        }
        s_pSingleton = this;

    }

    void OnDisable() {

        silk_threads.Clear();
        s_pSingleton = null;
    }


    public void AddSilkThread( SilkThread T ) {
        silk_threads.Add( T );
    }
    public void RemoveSilkThread( SilkThread T ) {
        silk_threads.Remove( T );
    }

    public List<SilkThread> GetAllSilkThreads() {
        // Returns the live list rather than a copy, so changes by callers alter the registry
        // itself.
        return silk_threads;
    }
}
