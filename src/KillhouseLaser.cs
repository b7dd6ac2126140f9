/*
 * Laser tripwire that starts a killhouse target group. It is red and disarmed after Awake.
 * GameInit arms it and turns it green. The first collider named "Player" to enter disarms it,
 * turns it red, and activates every target and civilian in its lists. LaserReset disarms it
 * without activating anything.
 */
using System.Collections.Generic;
using Shooting;
using UnityEngine;
using Controllers;

public class KillhouseLaser : MonoBehaviour
{
    public int laserGroup;
    [HideInInspector]
    public List<KillhouseTarget> killhouseTargets;
    [HideInInspector]
    public List<KillhouseTarget> killhouseCivils;
    
    private bool isLaserOn;
    
    private Renderer laserRenderer;
    [SerializeField] private Material laserMaterialRed;
    [SerializeField] private Material laserMaterialGreen;
    
    void Awake()
    {
        laserRenderer = GetComponent<Renderer>();

        laserRenderer.material = laserMaterialRed;
        isLaserOn = false;
    }
    
    public void GameInit()
    {
        laserRenderer.material = laserMaterialGreen;
        isLaserOn = true;
    }

    private void ActiveTargets(bool active)
    {
        foreach (KillhouseTarget target in killhouseTargets)
        {
            target.ActiveTarget(active);
        }        
        
        foreach (KillhouseTarget target in killhouseCivils)
        {
            target.ActiveTarget(active);
        }
    }
    
    public void LaserReset()
    {
        laserRenderer.material = laserMaterialRed;
        isLaserOn = false;
    }
    
    private void OnTriggerEnter(Collider other)
    {
        // Nothing happens unless the laser is armed and the collider's object is named exactly
        // "Player".
        if (isLaserOn == false || other.name != "Player")
        {
            return;
        }

        // Disarming first makes the laser fire once per GameInit, even if the player stays in or
        // re-enters the trigger.
        isLaserOn = false;
        laserRenderer.material = laserMaterialRed;
        
        ActiveTargets(true);
    }
}
