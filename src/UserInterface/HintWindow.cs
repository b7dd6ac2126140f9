/*
 * Shows a localized hint with parameters from its config and keeps it open while a caller-supplied
 * predicate returns true. Update polls the predicate each frame; once it returns false, the window
 * hides and drops the predicate. With a null predicate the hint stays until closed elsewhere.
 */
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

namespace UserInterface
{
	public class HintWindow : WindowWithAutomaticLayout 
	{
		[SerializeField] private Localize hintMessageLabel;
        [SerializeField] private LocalizationParamsManager hintMessageParams;
        private System.Func<bool> keepVisible;

        public void ShowHint(LocalizeConfig hintConfig, System.Func<bool> keep)
		{
            OpenWindow(true);

            // Replaces any predicate from an earlier hint, so only the latest hint controls
            // visibility.
            keepVisible = keep;
            hintMessageLabel.SetTerm(hintConfig.messageLocalizationKey);
            foreach (var param in hintConfig.localizationParams)
            {
                hintMessageParams.SetParameterValue(param.Name, param.Value);
            }

            // Started after the term and parameters are set, so the size covers the new text.
            StartCoroutine(RecalculateWindowSize());
        }
        private void Update()
        {
            if (keepVisible != null && !keepVisible())
            {
                keepVisible = null;
                gameObject.SetActive(false);
            }
        }
    }
}
