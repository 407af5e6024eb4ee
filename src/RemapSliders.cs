using UnityEditor;
using UnityEngine;

/// <summary>
/// Show a vector2 sliders with remap values.
/// Usage : [RemapSliders] _Remap("Remap", Vector2) = (0,1,0,0)
/// </summary>
public class RemapSliders : MaterialPropertyDrawer
{
    /// <summary>
    /// Called when using [RemapSliders] decorator in shader properties
    /// </summary> 
    public override void OnGUI(Rect position, MaterialProperty prop, string label, MaterialEditor editor)
    {
        EditorGUI.BeginChangeCheck();
        var v        = prop.vectorValue;
        EditorGUI.showMixedValue = prop.hasMixedValue;

        // Label and field widths are global editor state that every later control uses, so they
        // are saved here and restored after the slider.
        float oldLabelWidth = EditorGUIUtility.labelWidth;
        float oldFieldWidth = EditorGUIUtility.fieldWidth;
        
        // When the field width is too small
        if (oldFieldWidth <= 64)
        {
            float width = position.width;
            // Example: a 300 px row gives a label width of ceil(135)-30 = 105 and a field width of
            // ceil(165)+30 = 195.
            EditorGUIUtility.labelWidth = Mathf.Ceil(width * 0.45f) - 30;
            EditorGUIUtility.fieldWidth = Mathf.Ceil(width * 0.55f) + 30;
        }
        
        // Displays slider
        EditorGUI.MinMaxSlider(
            position,
            label,
            ref v.x,
            ref v.y,
            0,
            1
        );
        
        // Restores field size
        EditorGUIUtility.labelWidth   = oldLabelWidth;
        EditorGUIUtility.fieldWidth   = oldFieldWidth;
        EditorGUI.showMixedValue = false;
        if (EditorGUI.EndChangeCheck())
        {
            // The value is written only when a handle moved, so simply drawing the inspector never
            // changes the material.
            prop.vectorValue = v;
        }
    }
}
