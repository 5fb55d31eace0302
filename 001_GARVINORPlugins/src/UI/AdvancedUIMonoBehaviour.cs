/*
 * Base class for the UI components here. It caches the RectTransform and routes visibility through
 * Show and Hide. Each returns early when the RectTransform already reports that state; otherwise
 * it runs the Pre, Do and Post hooks in that order. Subclasses override DoShow or DoHide to change
 * how visibility is applied, and the Pre and Post hooks to react to it. IsShown always reads the
 * RectTransform. Start applies hideOnStart, so subclasses that override Awake or Start must call
 * the base.
 */
using UnityEngine;

namespace GARVINOR.Plugins.UI
{
    public class AdvancedUIMonoBehaviour : MonoBehaviour
    {
        [SerializeField] private bool hideOnStart = false;
        
        private RectTransform _rectTfm;

        public RectTransform RectTfm
        {
            get
            {
                // The lazy lookup lets RectTfm work even when it is read before this object's
                // Awake.
                if (_rectTfm == null) { 
                    _rectTfm = GetComponent<RectTransform>();
                }
                return _rectTfm;
            }
        }
    	
        protected virtual void Awake()
        {
    		
        }
    	
        protected virtual void Start()
        {
            SetVisibility(!hideOnStart);
        }
        
        public void Show()
        {
            if (IsShown()) return;
            
            PreShow();
            DoShow();
            PostShow();
        }

        protected virtual void DoShow()
        {
            RectTfm.Show();
        }
        
        protected virtual void PreShow()
        {
            
        }
        
        protected virtual void PostShow()
        {
            
        }
        
        
        public void Hide()
        {
            if (!IsShown()) return;
            
            PreHide();
            DoHide();
            PostHide();
        }
        
        protected virtual void DoHide()
        {
            RectTfm.Hide();
        }
        
        
        protected virtual void PreHide()
        {
            
        }
        
        protected virtual void PostHide()
        {
            
        }

        public void ToggleVisibility()
        {
            if (IsShown())
            {
                Hide();
            }
            else
            {
                Show();
            }
        }

        public void SetVisibility(bool visibility)
        {
            if (visibility)
            {
                Show();
            }
            else
            {
                Hide();
            }
        }

        public bool IsShown()
        {
            return RectTfm.IsShown();
        }
    }
}
