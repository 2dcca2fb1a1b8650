// Stand-in for UFPS's vp_PlayerDamageHandler, vp_SimpleInventory, vp_SimpleHUD and vp_SimpleCrosshair:
// components the game only switches on and off (the game keeps its own health, ammo and HUD). Not UFPS.
using UnityEngine;

public class vp_PlayerDamageHandler : MonoBehaviour { }

public class vp_SimpleInventory : MonoBehaviour { }

public class vp_SimpleHUD : MonoBehaviour { }

public class vp_SimpleCrosshair : MonoBehaviour { }
