/*
 * Holds the bundle version string as a static readonly field that can be read at runtime.
 */
using UnityEngine;

public static class CurrentBundleVersion {

    public static readonly string version = "1.1.6";

}
