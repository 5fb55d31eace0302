/*
 * ORs each named layer's bit into a mask; unknown names add nothing and an empty array gives 0.
 */
using GARVINOR.Plugins.String;
using UnityEngine;

namespace GARVINOR.Plugins.Layer
{
	public class LayerMaskTools
	{
		public static int GetLayerMask(string[] layers)
		{
			int layerMask = 0;
			for (int i = 0, length = layers.Length; i < length; i++) layerMask = layerMask.GetAddLayer(layers[i]);
			return layerMask;
		}
	}
}
