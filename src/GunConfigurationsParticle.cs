/*
 * Plays the muzzle effects for the current gun configuration and ejects casing particles. Each
 * ShootingParticlesData pairs a configuration ID with burst emitters and a looping group.
 * ShootingEffects stops the group, emits one particle per emitter, and restarts it.
 */
using System.Collections.Generic;
using UnityEngine;


[System.Serializable]
public class ShootingParticlesData
{
    public int configID;
    public Knife.Effects.ParticleGroupEmitter[] particlesEmmits;
    public int emmitMultiplier;
    public Knife.Effects.ParticleGroupPlayer particlesPlays;
}

public class GunConfigurationsParticle : MonoBehaviour
{
    public List<ShootingParticlesData> particlesForConfigurations = new List<ShootingParticlesData>();
    public Knife.Effects.ParticleGroupEmitter[] CartrigeEmitter;

    public void ShootingEffects(int configurationID)
    {
        // With one configuration or none, index 0 is used whatever ID is passed. With more, the
        // entry is found by configID, and an unmatched ID gives -1, which makes the list indexer
        // throw.
        var indexParticle = particlesForConfigurations.Count > 1 ? particlesForConfigurations.FindIndex(particleConf => particleConf.configID == configurationID) : 0;

        particlesForConfigurations[indexParticle].particlesPlays.Stop();
        foreach (var groupEmitter in particlesForConfigurations[indexParticle].particlesEmmits)
        {
            groupEmitter.Emit(1);
        }

        particlesForConfigurations[indexParticle].particlesPlays.Play();
    }

    /// <summary>
    /// Emits one particle from every casing emitter, independently of the configuration.
    /// </summary>
    public void EmitCartrige()
    {
        foreach (var cEmitter in CartrigeEmitter)
        {
            cEmitter.Emit(1);
        }
    }
}
