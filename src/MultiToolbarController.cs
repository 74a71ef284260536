/*
 * Moves a registered group of tool strip items between a primary and a secondary ToolStrip, so the
 * same buttons can appear on either bar. Items are registered one at a time, or as the tail of an
 * item collection. The two move methods then move the whole group, in registration order. The bars
 * hold the items, and the controller only keeps references to them. After forgetAllReferences the
 * controller holds neither list nor bars, so none of the other methods can be used on it again.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace IXVAVIO
{
    public class MultiToolbarController
    {
        private ToolStrip _primaryBar;
        private ToolStrip _secondaryBar;
        /// <summary>
        /// Items in registration order; nothing filters out an item that is registered twice.
        /// </summary>
        private List<ToolStripItem> _movableControls;

        public MultiToolbarController(ToolStrip pPrimaryBar, ToolStrip pSecondaryBar)
        {
            _primaryBar = pPrimaryBar;
            _secondaryBar = pSecondaryBar;
            _movableControls = new List<ToolStripItem>(32);
        }

        public ToolStrip getPrimaryToolbar()
        {
            return _primaryBar;
        }

        public ToolStrip getSecondaryToolbar()
        {
            return _secondaryBar;
        }

        public void forgetAllReferences()
        {
            _movableControls.Clear();
            var idisp = _movableControls as IDisposable;
            if (idisp != null)
            {
                idisp.Dispose();
            }
            _movableControls = null;
            _primaryBar = null;
            _secondaryBar = null;
        }

        public void addMovableControl(ToolStripItem uiControl)
        {
            _movableControls.Add(uiControl);
        }

        /// <summary>
        /// Registers controls[idxControlsSplit] through the last item; e.g. a split of 3 on a
        /// 5-item collection registers items 3 and 4, and a split at or beyond Count registers
        /// nothing.
        /// </summary>
        public void addMovableControlsAfterGivenIndex(int idxControlsSplit, ToolStripItemCollection controls)
        {
            for (int i = idxControlsSplit; i < controls.Count; ++i)
            {
                _movableControls.Add(controls[i]);
            }
        }

        public void moveControlsToSecondaryBars()
        {
            for (int i = 0; i < _movableControls.Count; ++i)
            {
                // Each item is taken off the primary bar and appended to the end of the secondary
                // bar, so the moved items keep their registration order there.
                _primaryBar.Items.Remove(_movableControls[i]);
                _secondaryBar.Items.Add(_movableControls[i]);
            }
        }

        public void moveControlsToPrimaryBar()
        {
            for (int i = 0; i < _movableControls.Count; ++i)
            {
                _secondaryBar.Items.Remove(_movableControls[i]);
                _primaryBar.Items.Add(_movableControls[i]);
            }
        }
    }
}
