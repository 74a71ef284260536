/*
 * Sets a Graphics object's compositing mode for the life of a using block and puts the earlier
 * mode back on Dispose. The constructor records the previous mode, and the restore writes it back
 * only if the mode now differs.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;


namespace IXVAVIO
{
	public class CompositionModeSwitcher : IDisposable
	{
		protected Graphics _graphicsContext;
		protected CompositingMode _mode;
		protected CompositingMode _prevMode;


		public CompositionModeSwitcher(CompositingMode mode, System.Drawing.Graphics g) {
			_graphicsContext = g;

			var prevMode = g.CompositingMode;
			_prevMode = prevMode;

			if (prevMode != mode) {
				_graphicsContext.CompositingMode = mode;
			}
		}


		private void restorePrevMode() {
			var pGraphics = _graphicsContext;
			if (pGraphics != null) {
				var prevMode = _prevMode;
				if (pGraphics.CompositingMode != prevMode) {
					_graphicsContext.CompositingMode = prevMode;
				}
				// Clearing the reference makes a repeated Dispose a no-op, because the null check
				// above then skips the restore.
				_graphicsContext = null;
			}
		}

		protected virtual void Dispose(bool disposing) {
			if (disposing) {
				this.restorePrevMode();
			}
		}

		public void Dispose() {
			this.Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
