/*
 * Marks a game object with the number of its team.
 */
using UnityEngine;

public class Flag : MonoBehaviour
{
    public int teamID;
}
