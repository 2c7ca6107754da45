/*
 * Holds bindable state for a main map page: a pin-prompt flag, a translation offset, QR button
 * visibility and a card number. Each property stores its value through the base SetField helper.
 * PromptPins is meant to be driven by SetPromptPins, which tracks a private load state so that it
 * raises the prompt at most once.
 */
using CyviTec.Common.Enums;
using CyviTec.Common.XForms.Architecture;

namespace CyviTec.Map.Models
{
    public class MainPageModel : Model
    {
        #region Variables

        private LoadPinsState _pinsState;
        private double _hideRoutesTranslationY = 255;

        #endregion
        #region Properties

        private bool _promptPins;
        public bool PromptPins
        {
            get { return _promptPins; }
            set
            {
                SetField(ref _promptPins, value);
            }
        }

        public void SetPromptPins(LoadPinsState state)
        {
            // A prompt starts only from None, so after an AddingNew or a Loaded call, later
            // AddingNew calls change nothing.
            if (state == LoadPinsState.AddingNew && _pinsState == LoadPinsState.None)
            {
                _pinsState = state; 
                PromptPins = true;
            }
            else if (state == LoadPinsState.Loaded)
            {
                // Loaded clears the prompt from any prior state, even before any AddingNew, while
                // every other state value leaves both fields unchanged.
                _pinsState = state;
                PromptPins = false;
            }
        }

        public double HideRoutesTranslationY
        {
            get { return _hideRoutesTranslationY; }
            set
            {
                SetField(ref _hideRoutesTranslationY, value);
            }
        }

        private bool _isQrBtnVisible;
        public bool IsQrBtnVisible
        {
            get { return _isQrBtnVisible; }
            set
            {
                SetField(ref _isQrBtnVisible, value);
            }
        }

        private string _pcardNumber;
        public string PcardNumber
        {
            get { return _pcardNumber; }
            set
            {
                SetField(ref _pcardNumber, value);
            }
        }
        #endregion
    }
}
