/*
 * Gives one shared T, created by Activator.CreateInstance when Singleton<T>'s static field
 * initializes.
 */
using System;
using UnityEngine;

public class Singleton<T>
{
    protected Singleton() { }

    protected static readonly T ms_instance = Activator.CreateInstance<T>();

    public static T instance
    {
        get {
            return ms_instance;
        }
    }
}
