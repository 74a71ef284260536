using System;
using System.Runtime.InteropServices;
using System.Runtime.ConstrainedExecution;
using System.Runtime.ExceptionServices;

namespace IXVAVIO
{
    /// <summary>
    /// 
    /// This class allows us, very cleanly, to disable UI updates while we do some other
    /// work that might do further UI updates. E.g. supose that when we load a new file
    /// from our file list box, GUI state is updated to reflect style of DIV currently
    /// being displayed. Conditions for enabling v.s. disabling UI components are
    /// combined with each other and with the loading of files, and we come to a situation
    /// where we need to de-select certain style of DIV, but at the same time load
    /// a file. When wa actually load a file, we run configureGUI() call that usually
    /// enables all DIV/GUI components that are appropriate for the image being current
    /// loaded. In our case, this is UNDESIRABLE, since loading the same image with one style
    /// of DIV GUI components while we also want to disable this DIV system right after.
    /// 
    /// To address this, a shared state object tells ANY piece of code not to perform
    /// UI updates while this flag is cleared. A guard sets the flag for its lifetime and
    /// restores its prior value once disposed.
    /// 
    /// USAGE:
    ///     using (new UiUpdateGuard(UiUpdateGuard.kUpdatesDisabled, state)) { ... }
    /// </summary>

    public class UiUpdateState
    {
        /// <summary>
        /// U1 marshals the bool as one byte for interop callers.
        /// </summary>
        public UiUpdateState([MarshalAs(UnmanagedType.U1)] bool bUpdatesAllowed)
        {
            _bUpdateAllowed = bUpdatesAllowed;
        }
        bool _bUpdateAllowed = true;
        public UiUpdateState() {}

        [return: MarshalAs( UnmanagedType.U1 )] public bool isUiComponentUpdateAllowed()                                { return _bUpdateAllowed; }
        public void enableUiComponentUpdates()                                                       { _bUpdateAllowed = true; }
        public void disableUiComponentUpdates()                                                      { _bUpdateAllowed = false; }
        public void setUiComponentUpdateAllowedState([MarshalAs( UnmanagedType.U1 )] bool bState)   { _bUpdateAllowed = bState; }
        /// <summary>
        /// Flips the flag and returns the new value.
        /// </summary>
        [return: MarshalAs( UnmanagedType.U1 )] public bool toggleUiComponentUpdateAllowedState()       { byte bTemp = (byte)(_bUpdateAllowed ? 0 : 1); _bUpdateAllowed = bTemp != 0; return bTemp != 0; }
    };

    public class UiUpdateGuard:
        IDisposable
    {
        /// <summary>
        /// Named values for the guard's first constructor argument.
        /// </summary>
        public static bool kUpdatesAllowed  = true;
        public static bool kUpdatesDisabled = false;

   
        private UiUpdateState _state;
        private bool          _bPriorStateRestored;
        private bool          _bPriorState;

        /// <summary>
        /// The prior state is captured before it is overwritten, so nested guards unwind in
        /// reverse. If an outer guard disables (prior true) and an inner guard disables (prior
        /// false), the inner one restores false and the outer one restores true.
        /// </summary>
        public UiUpdateGuard([MarshalAs(UnmanagedType.U1)] bool bUpdatesAllowed, UiUpdateState state)
        {
            _state = state;
            _bPriorStateRestored = false;
            _bPriorState = state.isUiComponentUpdateAllowed();
            state.setUiComponentUpdateAllowedState(bUpdatesAllowed);
        }

        /// <summary>
        /// No finalizer is declared, so the prior state comes back only through Dispose; use the
        /// guard in a using block.
        /// </summary>
        public void Dispose() { Dispose(true); GC.SuppressFinalize(this); }

        private void restore() { restorePriorState(); }

        private void restorePriorState()
        {
            // Restoring only once makes a second Dispose harmless, so it cannot overwrite a state
            // set after the first one.
            if (_bPriorStateRestored==false)
            {
                _bPriorStateRestored = true;
                _state.setUiComponentUpdateAllowedState(_bPriorState);
            }
        }

        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            restorePriorState();
        }
    };
}
