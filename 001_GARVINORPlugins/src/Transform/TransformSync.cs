/*
 * Copies modelTfm's world position onto this object on enable, when a model is set, and in
 * LateUpdate after Update moves; rotation and scale are left alone, and nothing happens without a
 * model.
 */
using HeavyDutyInspector;
using UnityEngine;
using UnityEngine.UI;

namespace GARVINOR.Plugins.Transform
{
	public class TransformSync:AdvancedMonoBehaviour
	{
		[SerializeField] private UnityEngine.Transform modelTfm;
		
		[Button("Sync position", "Sync", true)]
		public bool _SyncButton;
	
		public void SetModel(UnityEngine.Transform modelTfm)
		{
			this.modelTfm = modelTfm;
			Sync();
		}
	
		private void LateUpdate()
		{
			Sync();
		}
		
		private void OnEnable()
		{
			Sync();
		}

		[ContextMenu("Sync")]
		private void Sync()
		{
			if (modelTfm == null)
			{
				return;
			}
			Tfm.position = modelTfm.position;
		}
	}
}
