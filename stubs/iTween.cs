// Stand-in for the iTween animation library: MoveTo puts the object at its target at once.
using UnityEngine;

public class iTween
{
    public static void MoveTo(GameObject target, Vector3 position, float time)
    {
        target.transform.position = position;
    }
}
