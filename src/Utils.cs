using System;
using UnityEngine;
using NodeCanvas.Framework;

/// <summary>
/// Small helpers shared by the game, with the Transform and blackboard extensions.
/// </summary>
public static class Utils
{
    /// <summary>
    /// The blackboard variable that holds a script's entity.
    /// </summary>
    public const string ENTITY_VARIABLE = "Entity";

    public static void PlayVFX(string vfxId, Vector3 pos, Quaternion rot)
    {
        Context.Me.SpawnManager.SpawnVFX(vfxId, pos, rot);
    }

    public static bool IsEqual(Vector3 a, Vector3 b)
    {
        return (a - b).sqrMagnitude < 0.0001f;
    }

    public static bool IsEqual(float a, float b, float epsilon)
    {
        return Math.Abs(a - b) < epsilon;
    }

    public static void SwitchToTeam(TeamID team, Entity e)
    {
        Context.Me.TeamManager.RemoveFromTeam(e);
        e.TeamId = team;
        Context.Me.TeamManager.AddToTeam(e);
    }

    public static string GetPrefTag(string key)
    {
        return key + ".pref";
    }

    /// <summary>
    /// The first descendant of root with that name, active or not; null when there is none.
    /// </summary>
    public static GameObject FindGameObject(GameObject root, string childName)
    {
        if (root == null)
        {
            return null;
        }
        for (int i = 0; i < root.transform.childCount; i++)
        {
            GameObject child = root.transform.GetChild(i).gameObject;
            GameObject found = child.name == childName ? child : FindGameObject(child, childName);
            if (found != null)
            {
                return found;
            }
        }
        return null;
    }

    #region Platform
    public static bool IsMobilePlatform()
    {
        return Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android;
    }

    public static bool IsNonMobilePlatform()
    {
        return !IsMobilePlatform();
    }

    public static bool IsEditorOrNonMobilePlatform()
    {
        return Application.isEditor || IsNonMobilePlatform();
    }
    #endregion

    #region Extensions
    /// <summary>
    /// Back to no rotation and unit scale; the position stays.
    /// </summary>
    public static void Reset(this Transform t)
    {
        t.localRotation = Quaternion.identity;
        t.localScale = Vector3.one;
    }

    public static Entity GetEntity(this IBlackboard bb)
    {
        return bb.GetVariableValue<Entity>(ENTITY_VARIABLE);
    }
    #endregion
}
