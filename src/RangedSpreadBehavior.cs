/*
 * Steers a ranged enemy by blending two pulls: a move toward whichever of eight horizontal
 * directions lands farthest from the player, and a push away from nearby flock members. GetDir
 * runs both helpers and combines them with the settings' weights. The chosen direction is saved
 * and feeds back into the next search as an inertia bonus. ChangeValues and SetWeight raise
 * OnSettingsChanged when the settings change.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

/// <summary>
/// Simple flocking-style behavior for a ranged enemy.
/// – Keeps the nearest player at arm’s length
/// – Avoids bunching with other flock members
/// </summary>
[DisallowMultipleComponent]
public class RangedSpreadBehavior : MonoBehaviour, IFlocking
{
    [SerializeField] private  RangedSpreadSettings settings;

    public object CurrentSettings => settings;

    private Enemy _enemy;
    private IBoid _self;
    private LayerMask wallLayerMask;

    Vector3 lastChosenDirection;
    
    public event System.Action OnSettingsChanged;
    
    public bool IsActive { get; set; } = true;


    void Awake()
    {
        _enemy = GetComponent<Enemy>();
        _self  = GetComponent<IBoid>();
        // Only colliders on the "Room" layer count as walls in the reposition line checks.
        wallLayerMask = LayerMask.GetMask("Room");

        // Seeds the inertia term so the first search favours the facing direction.
        lastChosenDirection = transform.forward;
    }

    /// <summary>
    /// Weighted direction from distance & separation.
    /// </summary>
    public Vector3 GetDir(List<IBoid> boids, IBoid self)
    {
        // Returns no steering when disabled, when the weight is not positive, or when there is no
        // player or IBoid.
        if (!IsActive || settings.weight <= 0f || _enemy?.Player == null || _self == null)
            return Vector3.zero;

        // --- 1. Distance‑band -----
        Vector3 repositionDir = FindBestRepositionDirection();

        // --- 2. Evasion from bunching -----
        Vector3 sepVec = GetSeparationVector(boids, self);
        
        Vector3 combinedDir = (repositionDir * settings.distanceWeight) + (sepVec * settings.separationWeight);
        // If the two terms cancel out, normalized yields zero and the inertia reference becomes
        // zero.
        lastChosenDirection = combinedDir.normalized;
        return lastChosenDirection * settings.weight;
    }

    Vector3 FindBestRepositionDirection()
    {
        float bestScore = float.NegativeInfinity;
        Vector3 bestDir = lastChosenDirection;

        Vector3 playerPos = _enemy.Player.transform.position;

        // Tries eight directions 45 degrees apart on the horizontal plane.
        for (int i = 0; i < 8; i++)
        {
            float angle = i * 45f;
            Vector3 candidateDir = Quaternion.Euler(0f, angle, 0f) * Vector3.forward;

            Vector3 candidatePos = _self.Position + candidateDir * settings.repositionCheckDistance;
            // Farther from the player scores higher. With a check distance of 2 and the player 10
            // units ahead, forward scores 8 and backward scores 12.
            float score = Vector3.Distance(candidatePos, playerPos);

            // Penalize positions with wall obstruction
            if (Physics.Linecast(_self.Position + Vector3.up * 0.5f, candidatePos + Vector3.up * 0.5f, wallLayerMask))
            {
                score *= 0.1f; // strong penalty
            }
            
            float dot = Vector3.Dot(candidateDir, lastChosenDirection);
            // Adds between minus and plus inertiaBonus, depending on how closely the candidate
            // matches the last direction.
            score += dot * settings.inertiaBonus;
            


            // A strict comparison keeps the earliest candidate on ties.
            if (score > bestScore)
            {
                bestScore = score;
                bestDir = candidateDir;
            }
        }

        return bestDir;
    }
    
    Vector3 GetSeparationVector(List<IBoid> boids, IBoid self)
    {
        Vector3 sep = Vector3.zero;
        foreach (var other in boids)
        {
            if (other == self) continue;
            Vector3 delta = self.Position - other.Position;
            float sqrDist = delta.sqrMagnitude;
            // Boids at exactly the same position, or at minSeparation or beyond, add nothing.
            if (sqrDist > 0f && sqrDist < settings.minSeparation * settings.minSeparation)
                sep += delta.normalized / sqrDist;
        }
        return sep;
    }
    
    public void ChangeValues(RangedSpreadSettings rs)
    {
        settings = rs;
        OnSettingsChanged?.Invoke();
    }
    
    public void SetWeight(float newWeight)
    {
        if (settings.weight != newWeight)
        {
            settings.weight = newWeight;
            OnSettingsChanged?.Invoke();
        }
    }
}
