/*
 * Marker inspector attribute with no settings of its own.
 */
using UnityEngine;

public class SpineAtlasRegion : PropertyAttribute {
}
