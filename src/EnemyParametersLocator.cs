/*
 * Collects the references an enemy's AI reads: navigation agent, animator, weapon, projectile
 * point, rigidbody, health and mana sliders, death dialog and flocking settings. It has no
 * behaviour of its own; all fields are public so the Inspector or other scripts can set them.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.UI;

/// <summary>
/// Used by Enemy AI to hold all necessary references
/// </summary>
public class EnemyParametersLocator : MonoBehaviour
{
    [Header("References")]
    public NavMeshAgent agent;
    public List<string> AnimationParamNames;
    public Animator animator;
    public WeaponAnimController weaponAnimController;
    public Transform projectilePoint;
    public Rigidbody rb;
    public GameObject healthBar;
    public Slider healthBarInstant;
    public Slider healthBarDelayed;
    public Slider manaBar;
    public float delaySpeed = .25f;
    public Weapon weapon;
    public DialogSO deathDialog;
    public GameObject previousWeapon;

    [Header("Flocking Settings")]
    public SeparationSettings separation;
    public CohesionSettings cohesion;
    public AlignmentSettings alignment;
    public MeleeEncircleSettings meleeEncircle;
    public RangedSpreadSettings rangedSpread;
}
