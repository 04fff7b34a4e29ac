/*
 * Keeps an editable text string in step with an IInputSource. Backspace drops the last character,
 * clear empties the text, and a symbol is appended while the length limit allows it. Every change
 * goes through the Text setter, which refreshes the source's InputEnabled flag and then reports
 * the new text through the callback. The controller subscribes to the source's three events when
 * it is built and unsubscribes in Dispose, but it does not dispose the source.
 */
using System;

namespace DaltaFen.Facet.WidgetInterface
{
    public class InputSourceController : IDisposable
    {
        /// <summary>
        /// Marks an unlimited InputLength; it is also the starting limit.
        /// </summary>
        public static readonly int InfiniteInput = -1;
        private readonly IInputSource inputSource;
        private readonly Action<string> onEnteredTextChanged;
        private string text;
        private int inputLength;

        public InputSourceController(IInputSource inputSource, Action<string> onEnteredTextChanged)
        {
            if (inputSource == null)
            {
                throw new ArgumentNullException("inputSource");
            }
            if (onEnteredTextChanged == null)
            {
                throw new ArgumentNullException("onEnteredTextChanged");
            }
            this.inputSource = inputSource;
            this.onEnteredTextChanged = onEnteredTextChanged;
            // InputEnabled is not touched here; it is first set on the first text or limit change.
            this.inputSource.BackspaceClicked += OnBackspaceClicked;
            this.inputSource.ClearClicked += OnClearClicked;
            this.inputSource.SymbolClicked += OnSymbolClicked;
            text = string.Empty;
            inputLength = InfiniteInput;
        }

        private void OnBackspaceClicked()
        {
            // Backspace on empty text changes nothing and fires no callback.
            if (text.Length == 0)
            {
                return;
            }
            Text = text.Substring(0, text.Length - 1);
        }

        private void OnClearClicked()
        {
            Text = string.Empty;
        }

        private void OnSymbolClicked(string symbol)
        {
            // At the limit the symbol is dropped: with InputLength 3 and text "123", a click
            // leaves the text unchanged.
            if (inputLength == InfiniteInput || text.Length < inputLength)
            {
                Text = text + symbol;
            }
        }

        private void UpdateInputEnabliness()
        {
            // With limit 3, lengths 0 to 2 enable input and length 3 disables it.
            inputSource.InputEnabled = inputLength == InfiniteInput || text.Length < inputLength;
        }

        /// <summary>
        /// A null value is stored as empty. InputEnabled is updated before the callback runs, so
        /// the callback sees the new state.
        /// </summary>
        public string Text
        {
            get { return text; }
            set
            {
                text = value ?? string.Empty;
                UpdateInputEnabliness();
                onEnteredTextChanged(text);
            }
        }

        /// <summary>
        /// Lowering the limit below the current length truncates through Text and fires the
        /// callback: text "12345" with limit 3 becomes "123" and input is disabled. The enabled
        /// state is refreshed in both branches, because Text is assigned only when truncation
        /// happens.
        /// </summary>
        public int InputLength
        {
            get { return inputLength; }
            set
            {
                inputLength = value;
                if (inputLength != InfiniteInput && text.Length > inputLength)
                {
                    Text = text.Substring(0, inputLength);
                }
                UpdateInputEnabliness();
            }
        }

        #region IDisposable Members

        public void Dispose()
        {
            inputSource.BackspaceClicked -= OnBackspaceClicked;
            inputSource.ClearClicked -= OnClearClicked;
            inputSource.SymbolClicked -= OnSymbolClicked;
        }

        #endregion
    }
}
