/*
 * Holds the application version string as a compile-time constant.
 */
using UnityEngine;
/// <summary>
/// version message
/// </summary>
public static class Config
{
    public const string version = "1.2";

}
