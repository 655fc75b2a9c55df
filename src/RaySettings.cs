/*
 * Asset that holds ray colour data: view settings for each colour, recipes that mix several ray
 * colours into one, and recipes that split a ray hitting a coloured mirror into absorbed and
 * reflected parts.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Serialization;

 
[CreateAssetMenu]
 public class RaySettings : ScriptableObject
{
    public RayViewSettings[] MaterialColors;


    [SerializeField, FormerlySerializedAs("Recipes")]
    private MixRecipe[] _mixRecipes;

    [SerializeField]
    private SplitRecipe[] _splitRecipes;

    
    public  RayViewSettings Settings(RayColor color)
    {
        return MaterialColors.FirstOrDefault(m => m.Color == color);
    }

    public  RayColor ResultColor(IEnumerable<RayColor> inColors)
    {
        // Duplicates are dropped and the colours sorted, so a recipe matches only its exact set;
        // e.g. the same colour twice reduces to one colour and, if unmatched, comes back
        // unchanged, while two distinct unmatched colours or an empty input give White.
        inColors = inColors.Distinct().OrderBy(c => c);
        var result = _mixRecipes.FirstOrDefault(recipe => recipe.InColors.OrderBy(c => c).SequenceEqual(inColors));
        if (result == null)
            return inColors.Count() == 1 ? inColors.First() : RayColor.White;
            return result.OutColor;
    }


    public bool TrySolveSplit(RayColor inColor, RayColor mirrorColor, out RayColor absorbedColor, out RayColor reflectedColor)
    {
        absorbedColor = RayColor.None;
        reflectedColor = RayColor.None;

        // A mirror of the same colour, or a white mirror, reflects the whole ray and absorbs
        // nothing.
        if (mirrorColor == inColor || mirrorColor == RayColor.White)
        {
            reflectedColor = inColor;
            return true;
        }

        var recipe = _splitRecipes.FirstOrDefault(r => r.Mirror == mirrorColor && r.In == inColor);
        // With no recipe, both outputs stay None and the split fails.
        if (recipe == null)
            return false;
        
        absorbedColor = recipe.OutAbsorbed;
        reflectedColor = recipe.OutReflected; 
        return true;
    }


    [Serializable] public class MixRecipe
    {
        public RayColor OutColor;
        public RayColor[] InColors;
    }
    [Serializable] public class SplitRecipe
    {
        public RayColor Mirror;
        public RayColor In;
        public RayColor OutAbsorbed;
        public RayColor OutReflected;
    }

}
