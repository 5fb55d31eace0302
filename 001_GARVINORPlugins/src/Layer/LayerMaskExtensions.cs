/*
 * Layer membership tests and additions on bit masks where layer n is bit 1 << n; a negative layer,
 * such as NameToLayer's -1 for an unknown name, is never present and never added.
 */
using UnityEngine;

namespace GARVINOR.Plugins.Layer
{
	public static class LayerMaskExtensions
	{
		public static bool ContainLayer(this LayerMask mask, int layer)
		{
			return ContainLayer(mask.value, layer);
		}
		
		public static bool ContainLayer(this int mask, int layer)
		{
			return layer >= 0 && (mask & 1 << layer)!=0;
		}
		
		public static bool ContainLayer(this int mask, string layer)
		{
			return ContainLayer(mask, LayerMask.NameToLayer(layer));
		}
		
		public static int GetAddLayer(this int mask, string layer)
		{
			int layerIndex = LayerMask.NameToLayer(layer);
			return layerIndex < 0 ? mask : mask | 1 << layerIndex;
		}
	}
}
