// Stand-in for Unity Pro's Standard Assets GrayscaleEffect image effect: a component the game only holds
// a reference to (and may switch with enabled); there is no rendering to grey here. Not Unity's script.
using UnityEngine;

public class GrayscaleEffect : MonoBehaviour { }
