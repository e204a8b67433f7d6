/*
 * Serializable pair that links one hero class to one sprite.
 */
using UnityEngine;

[System.Serializable]
public struct ClassImgs 
{
    public HeroClasses unitClass;
    public Sprite img;  
}
