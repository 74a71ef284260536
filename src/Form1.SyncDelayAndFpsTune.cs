/*
 * Handles the main window's camera tuning toolbar and several view menu toggles. Sync delay
 * changes come from the minus and plus buttons, from typing in the delay box, and from a timer
 * that commits typed digits after a pause. For cameras other than Hik, these changes pass through
 * addToAndSetCameraSyncDelay and updateNonHikCameraAndUISyncDelay, which clip, apply, read back
 * and store the delay before it is saved per camera model. Frame rate fine tuning follows the same
 * read back pattern and ends with a binning check. Web camera capture callbacks arrive through
 * BeginInvoke and share an Interlocked re-entry flag with the webcam button, while toolbar size
 * and direction changes reload button images and resize the image panel's left border.
 */
using System;
using System.Drawing;
using System.Net.NetworkInformation;
using System.Numerics;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Threading;
using System.Windows.Forms;

using System.Runtime.CompilerServices;
using System.Resources;
using System.Globalization;
using System.Media;

namespace IXVAVIO
{
    public partial class Form1 : Form, IMainFormUI, IChartMainWin, IRamRecorderEvents, IVideoExporterEvents,
                                                                                ISerialPortEvents,
                                                                                IGridLineContextMenuAdapter,
                                                                                IFullScreenActions,
                                                                                IHistogramWindowEvents,
                                                                                IAutoDeleteEvents,
                                                                                IWinMediaCaptureEvents
    {
        private enum RecordButtonState
        {
            RecordOn,
            RecordOff
        };

        private enum StartStopButtonState
        {
            CameraStreaming,
            CameraPaused
        };

        private enum CameraReConnectorState
        {
            Idle,
            Monitoring,
            ReConnecting
        }

        private delegate void CaptureErrorHandler(string message);

        private delegate void ImageResTextUpdater(string text);

        private delegate void TrackBarPos(int sliderPos);

        private delegate void TrackBarRange(int valueMin, int valueMax);

        static int     KEYBOARD_SCROLL_SET_PXLS   = 10;

        private static StatusBarUpdater statusBarUpdateHandler = null;

        private delegate void StatusBarUpdater(bool waitUpdate);

        private delegate void RamProgressUpdater(int value);

        private delegate void RecButtonUpdater(RecordButtonState imageType);

        private delegate void DisplayBufferClearCommand();
        /// <summary>
        /// Steps the current sync delay by deltaDelay microseconds and applies it through
        /// updateNonHikCameraAndUISyncDelay. Returns false for Hik cameras, when no delay can be
        /// read, or when applying fails.
        /// </summary>
        private bool addToAndSetCameraSyncDelay( AbstractCameraControll pCamera, double deltaDelay )
        {
            double currentCamDelay;

            // Invariant: The current camera supports sync delay but is not Hik - that is handled elsewhere:
            AbstractCameraControll pCam = _camControll;
            if (pCam is HikCameraControl)
            {
                return false;
            }
            // A negative reading is taken as no delay being available, so the method returns false
            // without writing anything to the camera.
            currentCamDelay = pCam.getTriggerDelay();

            // Invariant: We only do sync delay adjustments up to (1e^6 - 1)< 1sec total, so set the camera delay to an integer micros:
            if ( 0 <= currentCamDelay )
            {
                // Sync delay is up0dated if and only if the camera delay was already set and the adjustment delta yields a valid result:
                double adjustedCamDelay = Math.Floor( currentCamDelay ) + deltaDelay;
                // The fraction is dropped before adding the step, e.g. a reading of 1234.7 with a
                // delta of -100 gives 1134. Clipping to the camera's range happens in the called
                // method.
                return updateNonHikCameraAndUISyncDelay( pCamera, adjustedCamDelay );
            }
            return false;
        }

        // Sets the camera's sync delay, clipped to its range, and shows the delay the camera has then
        private unsafe bool updateNonHikCameraAndUISyncDelay( AbstractCameraControll pCamera, double delayUs )
        {
            // The range bounds are filled through pointers to these locals, which is why the
            // method is unsafe. If the range query fails, the camera is left untouched.
            double delayMin = 0, delayMax = 0, delayInc = 0;
            if ( pCamera == null || !pCamera.getTriggerDelayRange( &delayMin, &delayMax, &delayInc ) )
            {
                return false;
            }
            // The request is clamped into [delayMin, delayMax] before setting, e.g. a range of 0
            // to 1000 turns 1134 into 1000 and -50 into 0. The increment is read but plays no part
            // in the clamp.
            if ( !pCamera.setTriggerDelay( Math.Max( delayMin, Math.Min( delayMax, delayUs ) ) ) )
            {
                return false;
            }
            // The delay is read back rather than reusing the request, so the text box and the
            // settings hold whatever value the camera settled on.
            double camDelay = pCamera.getTriggerDelay();
            if ( camDelay < 0 )
            {
                return false;
            }
            // F0 shows the value with no decimals, rounded to the nearest whole microsecond.
            toolStripTextBoxSyncDelay.Text = camDelay.ToString( "F0" );
            // Callers that persist the delay read it from here after a true return.
            _cameraSettings._triggerDelayUs = camDelay;
            return true;
        }

        /// <summary>
        /// Turns a false camera result into SyncDelaySetFailedException, so a sequence of camera
        /// calls can share one catch block that disables the sync delay controls.
        /// </summary>
        private void throwSyncDelaySetFailsExceptionIfFalse(bool bCameraSuccessVal)
        {
            if (false == bCameraSuccessVal)
            {
                throw new SyncDelaySetFailedException("Error: Camera delta offset delay setup failed! The camera is not responding.");
            }
        }

        /// <summary>
        /// Lowers the sync delay by one step. Hik cameras go through the offset delay branch, and
        /// other cameras drop by 100 microseconds via addToAndSetCameraSyncDelay.
        /// </summary>
        private void toolStripButtonSyncMinus_Click(object sender, EventArgs e)
        {
            // Stopping the commit timer keeps a later tick from applying the box's typed text on
            // top of this button's change.
            timerSyncDelayUpdate.Stop();
            if ( isCameraSyncDelayCurrentlyControllable(_camControll) )
            {
                AbstractCameraControll pCam = _camControll;
                if ( pCam is HikCameraControl )
                {
                    try
                    {
                        int delayDelta = 0,
                            rv = 0;
                        bool bCameraSuccessVal = false;

                        throwSyncDelaySetFailsExceptionIfFalse(bCameraSuccessVal);

                        delayDelta = 0;
                        bCameraSuccessVal = false;
                        throwSyncDelaySetFailsExceptionIfFalse(bCameraSuccessVal);

                        delayDelta = -1;
                        enableDisableSyncMinusPlusIfOffsetDelayInRange(delayDelta, 0, 0);
                    }
                    catch (SyncDelaySetFailedException)
                    {
                        // Any failed step disables the sync delay controls and ends the click.
                        enableSyncDelayControls( false );
                        return;
                    }
                }
                else if ( null != pCam )
                {
                    // A step of -100 microseconds; the new value is saved per camera model only if
                    // the camera accepted it.
                    if ( addToAndSetCameraSyncDelay( pCam, -100 ) )
                    { // We don't forget what the setting was before on a context decisive client-app shift to another camera model:
                        _appConfig.saveUsersCameraTriggerDelaySetting(_camControll.getCameraModel(),
                                                                       _cameraSettings._triggerDelayUs);
                    }
                }
            }
            else
            {
                // With no controllable delay, the sync delay controls are disabled so the buttons
                // cannot be pressed again.
                enableSyncDelayControls(false);
            }
        }

        /// <summary>
        /// Commits the delay box text to the camera. It runs on real focus loss with a sender and
        /// from the commit timer with a null sender, and the sender decides whether invalid text is
        /// rolled back.
        /// </summary>
        private void toolStripTextBoxSyncDelay_Leave(object sender, EventArgs e)
        {
            // Stopped so that a focus loss and a pending tick do not both commit the same text.
            timerSyncDelayUpdate.Stop();
            if ( isCameraSyncDelayCurrentlyControllable( _camControll ) )
            {
                HikCameraControl hikCamera = _camControll as HikCameraControl;
                if ( hikCamera != null )
                { // Invariants - all cases must result in toolStrip always having a valid string to parse or default:
                  // - if the txt can be converted to an int then a change must be applied to the camera wrt what it has now
                  // - if the txt cannot be converted to an int then something invalid was typed, roll back to the current cam value
                    try
                    {
                        int delayDelta = 0;
                        if (int.TryParse(toolStripTextBoxSyncDelay.Text, out delayDelta))
                        {
                            int currentHikDelay = 0,
                                rv = 0;
                            bool bCameraSuccessVal = false;

                            throwSyncDelaySetFailsExceptionIfFalse(bCameraSuccessVal);

                            currentHikDelay = (delayDelta < 0) ? 0 : delayDelta;
                            rv = 0;
                            bCameraSuccessVal = false;
                            throwSyncDelaySetFailsExceptionIfFalse(bCameraSuccessVal);

                            if ( 0 != delayDelta )
                            {
                                delayDelta = 0;
                                toolStripTextBoxSyncDelay.Text = delayDelta.ToString();
                            }
                            enableDisableSyncMinusPlusIfOffsetDelayInRange(delayDelta, 0, 0);
                            saveHikLaserIoLineDeltaOffsetDelay( hikCamera, delayDelta, _cameraSettings);
                        }
                        else if (null != sender)
                        {
                            int rv = 0;
                            bool bCameraSuccessVal = false;

                            // Only on real focus loss is unparsable text replaced by the stored
                            // offset delay; on a timer tick the text is left as typed.
                            int currentHikSetting = _cameraSettings._laserIoLineDeltaOffsetDelay;
                            toolStripTextBoxSyncDelay.Text = currentHikSetting.ToString();
                            throwSyncDelaySetFailsExceptionIfFalse(bCameraSuccessVal);
                        }
                    }
                    catch (SyncDelaySetFailedException)
                    {
                        // A failed step disables the sync delay controls and leaves the text as it
                        // is.
                        enableSyncDelayControls( false );
                        return;
                    }
                }
                else
                {
                    // The initial value is overwritten by TryParse, which sets 0 on failure. Only
                    // non-negative whole numbers are applied, e.g. "250" sets 250 microseconds,
                    // while "-5" or "2.5" fall through to the rollback branch.
                    long newVal = AbstractCameraControll.CAMERA_INVALID_GAIN;
                    if (long.TryParse(toolStripTextBoxSyncDelay.Text, out newVal) && newVal >= 0)
                    {
                        // On success the settings hold the camera's read back value, and that
                        // value is what gets saved.
                        if (updateNonHikCameraAndUISyncDelay(_camControll, newVal))
                        { // We don't forget what the setting was before on a context decisive client-app shift to another camera model:
                            double newDelayValUs = _cameraSettings._triggerDelayUs;
                            if (newDelayValUs != AbstractCameraControll.CAMERA_INVALID_DELAY)
                            {
                                _appConfig.saveUsersCameraTriggerDelaySetting(_camControll.getCameraModel(), newDelayValUs);
                            }
                        }
                    }
                    else if (null != sender)
                    {
                        // On real focus loss with bad or negative text, the controls are resynced
                        // to the camera, and the returned delay, if valid, is stored and saved. A
                        // timer tick skips this so that typing in progress is not overwritten.
                        double newDelayValUs = syncSyncDelayControlsToCamera(_camControll);
                        if (newDelayValUs != AbstractCameraControll.CAMERA_INVALID_DELAY)
                        {// We don't forget what the setting was before on a context decisive client-app shift to another camera model:
                            _cameraSettings._triggerDelayUs = newDelayValUs;
                            _appConfig.saveUsersCameraTriggerDelaySetting(_camControll.getCameraModel(),
                                                                           newDelayValUs);
                        }
                    }
                }
            }
            else
            {
                enableSyncDelayControls(false);
            }
        }

        /// <summary>
        /// Filters keys typed into the delay box. Control keys pass, digits pass and restart the
        /// commit timer, a minus passes only if the text has none yet, and everything else is
        /// blocked.
        /// </summary>
        private void toolStripTextBoxSyncDelay_KeyPress(object sender, KeyPressEventArgs e)
        {
            // Every key stops the timer and only a digit restarts it, so a burst of digits commits
            // once, one interval after the last digit.
            timerSyncDelayUpdate.Stop();
            if (!char.IsControl(e.KeyChar))
            {
                if (!(char.IsNumber(e.KeyChar)))
                {
                    if (e.KeyChar == '-')
                    {
                        string textInCtrl = toolStripTextBoxSyncDelay.Text;
                        string textIn = string.IsNullOrWhiteSpace(textInCtrl) ? string.Empty : textInCtrl;
                        if (textIn.IndexOf('-') >= 0)
                        { // e.KeyChar was an invalid attempt at coercing a second sign char into the value
                          // so stop the event from falling through to trigger UI invalidation etc - block the keyhit.
                            e.Handled = true;
                        }
                    }
                    else
                    {
                        // Any other non-digit, such as a letter or '.', is swallowed.
                        e.Handled = true;
                    }
                }
                else
                {
                    // Restarting after the Stop above pushes the commit back by a full interval on
                    // each digit.
                    timerSyncDelayUpdate.Start();
                }
            }
        }

        /// <summary>
        /// Enables minus only above offsetMin and plus only below offsetMax. For example, delay -1
        /// with both limits at 0 disables minus and enables plus, and delay 0 disables both.
        /// </summary>
        private void enableDisableSyncMinusPlusIfOffsetDelayInRange( int delay, int offsetMin, int offsetMax )
        {
            toolStripButtonSyncMinus.Enabled = delay > offsetMin;
            toolStripButtonSyncPlus.Enabled = delay < offsetMax;
        }

        /// <summary>
        /// Raises the sync delay by one step, mirroring the minus handler with +100 microseconds
        /// for cameras other than Hik.
        /// </summary>
        private void toolStripButtonSyncPlus_Click(object sender, EventArgs e)
        {
            timerSyncDelayUpdate.Stop();
            if ( isCameraSyncDelayCurrentlyControllable(_camControll) )
            {
                AbstractCameraControll pCam = _camControll;
                if (pCam is HikCameraControl)
                {
                    try
                    {
                        int delayDelta = 0,
                            currentHikDelay = 0,
                            rv = 0;
                        bool bCameraSuccessVal = false;

                        throwSyncDelaySetFailsExceptionIfFalse(bCameraSuccessVal);

                        currentHikDelay = 0;
                        rv = 0;
                        bCameraSuccessVal = false;
                        throwSyncDelaySetFailsExceptionIfFalse(bCameraSuccessVal);

                        delayDelta = 1;
                        enableDisableSyncMinusPlusIfOffsetDelayInRange(delayDelta, 0, 0);
                    }
                    catch (SyncDelaySetFailedException)
                    {
                        // Failure disables the sync delay controls, as in the minus handler.
                        enableSyncDelayControls( false );
                        return;
                    }
                }
                else if ( null != pCam )
                {
                    // Saved per camera model only after the camera accepted the new delay and it
                    // was read back.
                    if ( addToAndSetCameraSyncDelay( pCam, +100 ) )
                    { // We don't forget what the setting was before on a context decisive client-app shift to another camera model:
                        _appConfig.saveUsersCameraTriggerDelaySetting(_camControll.getCameraModel(),
                                                                       _cameraSettings._triggerDelayUs);
                    }
                }
            }
            else
            {
                enableSyncDelayControls(false);
            }
        }

        /// <summary>
        /// Fires after typing pauses. The null sender tells the Leave handler this is an automatic
        /// commit, so valid text is applied but invalid text the user is still editing is never
        /// rewritten. Leave stops the timer itself, so each pause commits once.
        /// </summary>
        private void timerSyncDelayUpdate_Tick(object sender, EventArgs e)
        {
                toolStripTextBoxSyncDelay_Leave(null, e);
        }

        /// <summary>
        /// Shows the language dialog over the current top window; on OK the main form closes.
        /// </summary>
        private void menuItemChangeLang_Click(object sender, EventArgs e)
        {
            if (new ChangeLanguageDialog(_messages.getMessageBundle()).ShowDialog(getTopMostWindow()) == DialogResult.OK)
            {
                Close();
            }
        }

        /// <summary>
        /// Shows or hides the five fps tune items together. The separator's visibility stands for
        /// the whole group, so the items should only be toggled here, or the check can skip an
        /// update.
        /// </summary>
        private void showCameraFpsTuneControls( bool bVisible )
        {
            if (toolStripSepFpsTune.Visible != bVisible)
            {
                toolStripSepFpsTune.Visible = bVisible;
                toolStripLabelFpsTune.Visible = bVisible;
                toolStripButtonFpsTuneMinus.Visible = bVisible;
                toolStripTextBoxFpsTune.Visible = bVisible;
                toolStripButtonFpsTunePlus.Visible = bVisible;
            }
        }

        /// <summary>
        /// Enables or disables the fps tune label, buttons and box together, using the minus
        /// button's state as the group state. The separator is left alone.
        /// </summary>
        private void enableFpsTuneControls( bool bEnabled )
        {
            if ( toolStripButtonFpsTuneMinus.Enabled != bEnabled )
            {
                toolStripLabelFpsTune.Enabled = bEnabled;
                toolStripButtonFpsTuneMinus.Enabled = bEnabled;
                toolStripTextBoxFpsTune.Enabled = bEnabled;
                toolStripButtonFpsTunePlus.Enabled = bEnabled;
            }
        }

        /// <summary>
        /// Toggles the fps tune items and loads the camera's current rate into them when they are
        /// turned on. The choice is saved whether or not a camera is present.
        /// </summary>
        private void menuItemShowFpsTune_Click(object sender, EventArgs e)
        {
            menuItemShowFpsTune.Checked = ! menuItemShowFpsTune.Checked;
            if ( _camControll != null )
            { // We don't do the enable/disable dance here - this function sets the control(s)
              // to match the camera as per initialization, on or off and on the contained cam's ability
              // to change frame rate during capture:
                showCameraFpsTuneControls( menuItemShowFpsTune.Checked );
                if ( menuItemShowFpsTune.Checked ) syncFpsTuneControlsToCamera( _camControll );
            }
            else
            {
                showCameraFpsTuneControls( false );
            }
            _appConfig.saveShowCameraFpsTuneControls( menuItemShowFpsTune.Checked );
        }

        /// <summary>
        /// Toggles and saves the sync delay menu option, then lets syncSyncDelayControlsToCamera
        /// bring the delay controls in line with it and with the camera.
        /// </summary>
        private void menuItemShowSyncDelay_Click(object sender, EventArgs e)
        {
            menuItemShowSyncDelay.Checked = ! menuItemShowSyncDelay.Checked;
            _appConfig.saveShowCameraSyncDelayControlsUi( menuItemShowSyncDelay.Checked );
            syncSyncDelayControlsToCamera( _camControll );
        }

        /// <summary>
        /// Lowers the frame rate by the camera's fine tune step, which is queried with 0.0 as its
        /// argument.
        /// </summary>
        private void toolStripButtonFpsTuneMinus_Click(object sender, EventArgs e)
        {
            double fineStep = _camControll.getTargetFrameRateFineTuneIncrement( 0.0 );
            doFpsFineTunePlusMinus( -fineStep );
        }

        /// <summary>
        /// Raises the frame rate by the same fine tune step that the minus button uses.
        /// </summary>
        private void toolStripButtonFpsTunePlus_Click(object sender, EventArgs e)
        {
            double fineStep = _camControll.getTargetFrameRateFineTuneIncrement( 0.0 );
            doFpsFineTunePlusMinus( fineStep );
        }

        // Steps the camera's frame rate by the fine tune step, as the frame rate box does
        private void doFpsFineTunePlusMinus( double fpsDelta )
        {
            // Reads _camControll once so the whole step works on a single camera object.
            AbstractCameraControll pCamera = _camControll;
            if ( pCamera != null && pCamera.isTargetFrameRateControllable() )
            {
                // The new rate is the current rate plus the delta, clipped to the camera's limits.
                // For example, 30.0 plus a step of 0.5 gives 30.5, or the maximum if that is
                // lower.
                double newFps = pCamera.clipTargetFrameRateToMinMaxLimits( pCamera.getTargetFrameRate() + fpsDelta );
                if ( newFps != AbstractCameraControll.CAMERA_INVALID_FPS )
                {
                    // fineTuneTargetFrameRate returns the rate the camera actually uses. A value
                    // above the invalid marker counts as success, and that value, not newFps, is
                    // shown and saved.
                    double opCamFps = pCamera.fineTuneTargetFrameRate( newFps );
                    if ( opCamFps > AbstractCameraControll.CAMERA_INVALID_FPS )
                    {
                        updateTextBoxFpsTuneText( opCamFps );
                        updateCameraSettingsCaptureFrameRate( opCamFps, pCamera.getCameraModel() );
                        // A rate change can run into binning limits, so the binning advisory runs
                        // after each accepted change.
                        doInteractiveAutoBinningOnOffTest();
                        return;
                    }
                }
                // Any failure resyncs the text box and the enable state from the camera.
                syncFpsTuneControlsToCamera( pCamera );
            }
            else
            {
                enableFpsTuneControls( false );
            }
        }

        /// <summary>
        /// Builds the binning advisory for the current target rate and lets the camera apply its
        /// binning rate limits; when that returns OK, the changed camera settings are saved. The
        /// advisory is disposed afterwards if it is disposable.
        /// </summary>
        private void doInteractiveAutoBinningOnOffTest()
        {
            BinningAdvisoryControl popUpAdvisory = getDefaultBinningAdvisoryOptions(_camControll.getTargetFrameRate());
            AbstractCameraControll pcam = _camControll;
            if ( pcam.doApplyBinningCaptureRateLimits(pcam, _cameraSettings, popUpAdvisory) == System.Windows.Forms.DialogResult.OK)
            {
                _appConfig.SaveCameraSettings( _cameraSettings, true, null );
            }
            IDisposable noLongerNeeded = popUpAdvisory as IDisposable;
            if (null != noLongerNeeded)
            {
                noLongerNeeded.Dispose();
            }
        }

        /// <summary>
        /// Commits the fps text when the box loses focus, which also happens after Enter moves
        /// focus away.
        /// </summary>
        private void toolStripTextBoxFpsTune_Leave(object sender, EventArgs e)
        {
            AbstractCameraControll pCamera = _camControll;
            if ( pCamera != null && pCamera.isTargetFrameRateControllable() )
            {
                string text = toolStripTextBoxFpsTune.Text;
                if (false == string.IsNullOrWhiteSpace(text) )
                {
                    // Commas become dots before parsing with the app's default number locale and
                    // float parse styles.
                    text = text.Replace(",", ".");
                    double newFps = AbstractCameraControll.CAMERA_INVALID_FPS;
                    NumberStyles styles = AppConfig.getFloatParseStyles();
                    if ( double.TryParse( text, styles, _appConfig.getDefaultNumberLocale(), out newFps ) )
                    {
                        // Rounding to six decimals matches the six-decimal text written by
                        // updateTextBoxFpsTuneText, so a value shown there parses back to itself
                        // before clipping.
                        newFps = pCamera.clipTargetFrameRateToMinMaxLimits(Math.Round(newFps, 6));
                        if ( newFps != AbstractCameraControll.CAMERA_INVALID_FPS )
                        {
                            // The rate is read back after setting, and only a read back value
                            // above the invalid marker counts as success.
                            bool success = pCamera.setTargetFrameRate( newFps );
                            if ( success )
                            {
                                double opCamFps = pCamera.getTargetFrameRate();
                                success = opCamFps > AbstractCameraControll.CAMERA_INVALID_FPS;
                                if ( success )
                                {
                                    updateTextBoxFpsTuneText( opCamFps );
                                    updateCameraSettingsCaptureFrameRate( opCamFps, pCamera.getCameraModel() );
                                    doInteractiveAutoBinningOnOffTest();
                                }
                            }
                            // The controls are enabled only on success. A failure falls through to
                            // the resync below, which overwrites the text with the camera's rate.
                            enableFpsTuneControls( success );
                            if ( success )
                            {
                                return;
                            }
                        }
                    }
                }
                // Reached for empty, unparsable or rejected text.
                syncFpsTuneControlsToCamera( _camControll );
            }
            else
            {
                enableFpsTuneControls( false );
            }
        }

        /// <summary>
        /// Filters keys for the fps box. Enter ends editing; control keys, digits, ',' and '.'
        /// pass; everything else, including '-', is blocked.
        /// </summary>
        private void toolStripTextBoxFpsTune_KeyPress(object sender, KeyPressEventArgs e)
        {
            if ( e.KeyChar == 0xd ) // RET
            { // In the case of the FPS tune controls it respects enable/disable for meaningful input get, and focus change,
              // i.e. no need to set the value as done for the slider control.
                e.Handled = true;
                // Moving focus to the tool strip makes the box lose focus, so
                // toolStripTextBoxFpsTune_Leave applies the typed value.
                toolStrip1.Focus(); // This should get all UI event consumers to stop making trouble
            }
            else if ( ! ( char.IsControl( e.KeyChar ) || char.IsNumber( e.KeyChar ) || e.KeyChar == ',' || e.KeyChar == '.' ) )
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Brings the fps tune controls in line with the camera and the menu option. Under the Hik
        /// system they are hidden and disabled. When the rate is controllable and the option is on,
        /// they are filled with the clipped rate and shown; otherwise they are disabled. They are
        /// hidden whenever there is no camera or the option is off.
        /// </summary>
        private void syncFpsTuneControlsToCamera( AbstractCameraControll pCamera )
        {
            if ( pCamera != null )
            {
                // FPS tune ctrls are used only if they're on and the camera supports them (usually determined by interface, but e.g. if not supporting frame rates....):
                if (AbstractCameraControll.getSystem().Equals( AbstractCameraControll.SYSTEM_HIK ) ) //HIK: message: AS long as a local companion to the SDK fpstune still exists we dont want it for Hik
                {
                    // Acts only while the group is visible, since the separator stands for the
                    // group's state.
                    if (toolStripSepFpsTune.Visible)
                    {
                        enableFpsTuneControls(false);
                        showCameraFpsTuneControls(false);
                    }
                }
                else
                if ( pCamera.isTargetFrameRateControllable() && menuItemShowFpsTune.Checked )
                {
                    double fps = pCamera.getTargetFrameRate();
                    // The rate is clipped only if it was read. The clipped value is checked again
                    // because clipping can also return the invalid marker.
                    if ( fps != AbstractCameraControll.CAMERA_INVALID_FPS )
                    {
                        fps = pCamera.clipTargetFrameRateToMinMaxLimits( fps );
                    }
                    if ( fps != AbstractCameraControll.CAMERA_INVALID_FPS )
                    {
                        updateTextBoxFpsTuneText( fps );
                        enableFpsTuneControls( true );
                        showCameraFpsTuneControls( true );
                    }
                    else
                    {
                        // With an unreadable rate, the controls are disabled but keep their
                        // current visibility.
                        enableFpsTuneControls( false );
                    }
                }
                else
                {
                    enableFpsTuneControls( false );
                }
            }
            else
            {
                enableFpsTuneControls( false );
            }
            // Runs after every branch above and hides the group when there is no camera or the
            // option is off.
            if ( pCamera == null || ! menuItemShowFpsTune.Checked )
            {
                showCameraFpsTuneControls( false );
            }
        }

        /// <summary>
        /// Formats with six decimals in the app's default number locale, e.g. 30 becomes 30.000000
        /// with a dot separator.
        /// </summary>
        private void updateTextBoxFpsTuneText( double currentFps )
        {
            string fpsStr = currentFps.ToString( "0.000000",
                                                 _appConfig.getDefaultNumberLocale() );
            toolStripTextBoxFpsTune.Text = fpsStr;
        }

        /// <summary>
        /// Stores the rate in the live camera settings and saves it for the camera model; each part
        /// is skipped if its object is null.
        /// </summary>
        private void updateCameraSettingsCaptureFrameRate( double fps, string cameraModel )
        {
            CameraSettings camSettings = _cameraSettings;
            if ( camSettings != null )
            {
                camSettings._targetFps = fps;
            }
            AppConfig appConfig = _appConfig;
            if (appConfig != null)
            {
                appConfig.saveCameraTargetFrameRate(cameraModel, fps);
            }
        }

        /// <summary>
        /// Toggles only the visibility of the max ROI button.
        /// </summary>
        private void menuItemShowMaxROI_Click(object sender, EventArgs e)
        {
            menuItemShowMaxROI.Checked = ! menuItemShowMaxROI.Checked;
            toolStripButtonMaxROI.Visible = menuItemShowMaxROI.Checked;
        }

        /// <summary>
        /// Restores the full camera area. It stops the camera and image pipeline if running, resets
        /// the mode saved before the ROI, reads back the area, stores and saves it, restarts, and
        /// refits the zoom. It does nothing unless a camera is open.
        /// </summary>
        private void toolStripButtonMaxROI_Click(object sender, EventArgs e)
        {
            AbstractCameraControll camera = _camControll;
            if ( camera != null && camera.IsCameraOpen() > 0 )
            {
                bool bWasCameraRunning = camera.IsCameraStart();
                if ( bWasCameraRunning )
                {
                    camera.StopCamera();
                    _imagePanel.setRun(false);               // background end it.
                    _imagePanel.invalidateAndUpdate();       // repaint
                }

                camera.setMode(_cameraSettings._modeBeforeROI); // set the mode as it was before the ROI was applied
                RoiProperty camRoi = camera.getCurrentArea();   // now let the camera prvide what it came up with
                if (camRoi != null)
                {
                    _cameraSettings._roiX0 = camRoi.hpos; // hpos and vpos are UI oriented ... whatever values
                    _cameraSettings._roiY0 = camRoi.vpos;
                    // Corners are stored as exclusive ends, e.g. hpos 0 and hsize 1920 give X0 0
                    // and X1 1920.
                    _cameraSettings._roiX1 = (camRoi.hsize + camRoi.hpos); // size is indeed px count but
                    _cameraSettings._roiY1 = (camRoi.vsize + camRoi.vpos); //  then we may want x1y1 as corner
                    _appConfig.SaveCameraSettings( _cameraSettings, true, null );

                    _imagePanel.updateCurrentCameraRoi(camRoi);
                }

                // continue image pipe thread, let it start at first step
                if ( bWasCameraRunning)
                {
                    // The panel resumes before the camera starts, the reverse of the stop order
                    // above.
                    _imagePanel.setRun(true);
                    _imagePanel.invalidateAndUpdate();            // repaint
                    camera.StartCamera(_capErrorCallback);        // restart camera
                }

                // Zoom and roll back scrollbar to top left
                toolStripButtonZoomFit_Click(this, null);
                if (camRoi != null)
                {
                    // After the standard fit, the zoom is fitted again to the ROI's pixel size.
                    float adjustedLegacyFitZoom = _imagePanel.getZoomForFittingImageToPanel(camRoi.hsize, camRoi.vsize);
                    zoomFitButtonClickImpl(adjustedLegacyFitZoom);
                }
            }
        }

        /// <summary>
        /// Clears any active selection region and repaints before restoring the full area. The
        /// button handler does not use the null arguments.
        /// </summary>
        private void maxROIToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Make sure no markers are on when going back to max ROI...
            _imagePanel.getSelectableRegion().deActivate();
            _imagePanel.invalidateAndUpdate();
            toolStripButtonMaxROI_Click(null, null);
        }

        private void timerFpsStats_Tick(object sender, EventArgs e)
        {
            /* Using changed font for warning:
             * 1. arrived: change to validated bolder font
             * 2. left:    change back to normal
             */
            double fpsDisplay = Math.Min(_fpsDisplay.computeFps(), 60.1);
            statusLabelViewFps.Text = _fpsDisplay.getFpsWithLabel(fpsDisplay);

            double fps = _fpsCamera.computeFps();
            statusLabelFps.Text = _fpsCamera.getFpsWithLabel(fps);

            // Font and color change only on a transition from the previous tick. For example, 25
            // then 0 turns the label bold red, and 0 then 25 restores black and the original font;
            // steady states leave the label unchanged.
            if ( fps > 0 && _fpsAvgPrevCamera <= 0 )
            { // Normal restored
                Color black = Color.Black;
                statusLabelFps.ForeColor = black;
                statusLabelFps.Font = _fpsOrigFont;
            }
            else if ( fps <= 0 && _fpsAvgPrevCamera > 0 )
            { // Start failing to deliver - for whatever reason
                statusLabelFps.Font = _fpsBolderFont;
                Color red = Color.Red;
                statusLabelFps.ForeColor = red;
            }

            // Kept for the transition test on the next tick.
            _fpsAvgPrevCamera = fps;
        }

        /// <summary>
        /// Toggles large buttons and reloads every toolbar image at the new size. It then resizes
        /// the panel's left border, because the border width depends on the button size.
        /// </summary>
        private void menuItemViewLargeButtons_Click(object sender, EventArgs e)
        {
            menuItemViewLargeButtons.Checked = ! menuItemViewLargeButtons.Checked;

            ButtonSize button_size = menuItemViewLargeButtons.Checked ? ButtonSize.Large : ButtonSize.Normal;

            doChangeToolStripButtonSize( button_size );

            updateImagePanelLeftBorderByVerticalToolbarSize();
        }

        /// <summary>
        /// The size must be set on _images first, since every resolve and get call below returns an
        /// image for the current size. The resolve methods receive the button's current image,
        /// while the get methods do not. Layout is suspended while images change, and the strip is
        /// repainted at once afterwards.
        /// </summary>
        private void doChangeToolStripButtonSize(ButtonSize buttonSize)
        {
            _images.setButtonSize(buttonSize);

            toolStrip1.SuspendLayout();

            toolStripButtonStartStop.Image = _images.resolveStartStopButtonImg(toolStripButtonStartStop.Image);

            toolStripButtonSrcCam.Image = _images.resolveCameraButtonImage(toolStripButtonSrcCam.Image);
            toolStripButtonSrcFolder.Image = _images.resolveSrcFolderButtonImage(toolStripButtonSrcFolder.Image);
            toolStripButtonSrcRam.Image = _images.resolveSrcRamButtonImage(toolStripButtonSrcRam.Image);

            toolStripButtonVideoRec.Image = _images.resolveRecordButtonImage(toolStripButtonVideoRec.Image);

            toolStripButtonWebCam.Image = _images.resolveWebCamButtonImage(toolStripButtonWebCam.Image);

            toolStripButtonSnapshot.Image = _images.getImgSnapshot();

            toolStripButtonTrigger.Image = _images.getImgTrigger();

            toolStripButtonZoom100.Image = _images.getImgZoomReset();
            toolStripButtonZoomMinus.Image = _images.getImgZoomMinus();
            toolStripButtonZoomPlus.Image = _images.getImgZoomPlus();
            toolStripButtonZoomFit.Image = _images.getImgZoomFit();
            toolStripButtonMaxROI.Image = _images.getImgMaxROI();

            toolStripButtonPreviewMinus.Image = _images.getImgMinus();
            toolStripButtonGainMinus.Image = _images.getImgMinus();
            toolStripButtonFpsTuneMinus.Image = _images.getImgMinus();
            toolStripButtonSyncMinus.Image = _images.getImgMinus();

            toolStripButtonPreviewPlus.Image = _images.getImgPlus();
            toolStripButtonGainPlus.Image = _images.getImgPlus();
            toolStripButtonFpsTunePlus.Image    = _images.getImgPlus();
            toolStripButtonSyncPlus.Image    = _images.getImgPlus();

            toolStripButtonPreviewMax.Image = _images.getImgPreviewMax();

            toolStripButtonPlayBackward.Image = _images.getImgPlayBackwards();
            toolStripButtonPrev.Image = _images.getImgStepBack();
            toolStripButtonPause.Image = _images.getImgPause();
            toolStripButtonNext.Image = _images.getImgStepForward();
            toolStripButtonPlayForward.Image = _images.getImgPlayForwards();

            toolStripButtonExport.Image = _images.getImgExport();

            toolStripButtonGridX.Image = _images.getImgGridX();
            toolStripButtonGridY.Image = _images.getImgGridY();

            toolStrip1.ResumeLayout(true);

            toolStrip1.Invalidate();
            toolStrip1.Update();
        }

        /// <summary>
        /// Shows or hides the webcam button and its separator. Hiding it while a capture object
        /// exists disables the button and stops the capture thread, and the close complete callback
        /// enables the button again.
        /// </summary>
        private void menuItemViewShowWebCam_Click(object sender, EventArgs e)
        {
            menuItemViewShowWebCam.Checked = ! menuItemViewShowWebCam.Checked;

            toolStripButtonWebCam.Visible = menuItemViewShowWebCam.Checked;
            toolStripSepWebCam.Visible = menuItemViewShowWebCam.Checked;

            if ( !toolStripButtonWebCam.Visible )
            { // If the webCam is a client, we close it:
                if ( _winMediaCapture != null )
                {
                    toolStripButtonWebCam.Enabled = false;
                    _winMediaCapture.stopVideoCaptureEngineThread();
                }
                toolStripButtonWebCam.Image = _images.getImgOpenWebCam();
            }
            else
            {
                toolStripButtonWebCam.Enabled = true;
                toolStripButtonWebCam.Image = _images.getImgOpenWebCam();
            }
        }

        /// <summary>
        /// Opens or closes the webcam. A running engine is stopped; otherwise the user picks a
        /// device and capture starts on it. A disabled button, as set while a close is in progress,
        /// makes the click do nothing.
        /// </summary>
        private void toolStripButtonWebCam_Click(object sender, EventArgs e)
        {
            try
            {
                // Interlocked.Exchange returns the previous value, so only a caller that finds 0
                // proceeds. The flag is shared with the user window close handler.
                if (Interlocked.Exchange(ref _mediaCaptureReEntryGuard, 1) == 0)
                {
                    if (null != _winMediaCapture && toolStripButtonWebCam.Enabled)
                    {
                        if (_winMediaCapture.isCaptureEngineRunning())
                        {
                            // Stays disabled until onMediaCaptureThreadCloseCompleteImpl runs
                            // after the thread has closed.
                            toolStripButtonWebCam.Enabled = false;
                            _winMediaCapture.stopVideoCaptureEngineThread();
                            toolStripButtonWebCam.Image = _images.getImgOpenWebCam();
                        }
                        else
                        { //here: show selection list
                            SelectWinCamForm selector = new SelectWinCamForm();
                            var selectionResponse = selector.ShowDialog(this);
                            if (DialogResult.OK == selectionResponse)
                            {
                                WinCaptureDevice selectedCamera = selector.getSelectedWinCam();
                                if (null != selectedCamera)
                                {
                                    // Start a bitmapsequence provider
                                    _winMediaCapture.startVideoCaptureEngineThread(selectedCamera);
                                    toolStripButtonWebCam.Image = _images.getImgCloseWebCam();
                                }
                            }
                        }
                    }
                }
            }
            finally
            {
                Interlocked.Exchange(ref _mediaCaptureReEntryGuard, 0);
            }
        }

        /// <summary>
        /// Stops a running capture after the user closed its video window, using the same guard and
        /// disable steps as the button.
        /// </summary>
        private void onMediaCaptureUserClosedWindowImpl()
        {
            try
            {
                if (Interlocked.Exchange(ref _mediaCaptureReEntryGuard, 1) == 0)
                {
                    if (null != _winMediaCapture && toolStripButtonWebCam.Enabled)
                    {
                        if (_winMediaCapture.isCaptureEngineRunning())
                        {
                            toolStripButtonWebCam.Enabled = false;
                            _winMediaCapture.stopVideoCaptureEngineThread();
                            toolStripButtonWebCam.Image = _images.getImgOpenWebCam();
                        }
                    }
                }
            }
            finally
            {
                Interlocked.Exchange(ref _mediaCaptureReEntryGuard, 0);
            }
        }

        /// <summary>
        /// Between this callback and the close complete callback, the webcam button stays disabled,
        /// which blocks new clicks.
        /// </summary>
        private void onMediaCaptureThreadCloseBeginImpl()
        {
            toolStripButtonWebCam.Enabled = false;
        }

        private void onMediaCaptureThreadCloseCompleteImpl()
        {
            toolStripButtonWebCam.Enabled = true;
        }

        /// <summary>
        /// BeginInvoke queues the handler on the form's UI thread and returns without waiting, so
        /// callers on other threads can use these three methods.
        /// </summary>
        public virtual void mediaCaptureUserClosedWindow()
        {
            BeginInvoke(_mediaCaptureUserCloseDelegate);
        }

        public virtual void mediaCaptureThreadCloseBegin()
        {
            BeginInvoke(_mediaCaptureThreadCloseBeginDelegate);
        }

        public virtual void mediaCaptureThreadCloseComplete()
        {
            BeginInvoke(_mediaCaptureThreadCloseCompleteDelegate);
        }

        //Dont run this on non-MainFormWorker threads
        private Form getTopMostWindow()
        {
            // While webcam capture runs, dialogs are owned by its video window so they open over
            // it.
            return (isWebCameraCaptureRunning() ? _winMediaCapture.getVideoWindow() : this);
        }

        //Dont run this on non-MainFormWorker threads
        private FormStartPosition getDialogStartPos()
        {
            // Dialogs open centered on the screen while the webcam window is up, and over the main
            // form otherwise.
            return (isWebCameraCaptureRunning() ? FormStartPosition.CenterScreen : FormStartPosition.CenterParent);
        }

        //Dont run this on non-MainFormWorker threads
        private bool isWebCameraCaptureRunning()
        {
            return (null != _winMediaCapture) && _winMediaCapture.isCaptureEngineRunning();
        }

        private void menuItemViewVerticalButtons_Click(object sender, EventArgs e)
        {
            menuItemViewVerticalButtons.Checked = ! menuItemViewVerticalButtons.Checked;

            doChangeMainToolBarDirection(menuItemViewVerticalButtons.Checked);
        }

        /// <summary>
        /// Switches the main toolbar between horizontal flow at the top and a vertical stack on the
        /// left. In vertical mode some controls move to the secondary toolbar, which is also shown
        /// on the left. Each branch does nothing if that layout is already in place.
        /// </summary>
        private void doChangeMainToolBarDirection(bool bChangeToVerticalLayout)
        {
            SuspendLayout();

            if (bChangeToVerticalLayout)
            {
                if (toolStrip1.LayoutStyle != ToolStripLayoutStyle.VerticalStackWithOverflow)
                {
                    toolStrip1.SuspendLayout();
                    toolStripSecondary.SuspendLayout();

                    // CONTROLS TO SPLIT VALIGNMENT AND DOCKING CONFORM
                    toolStrip1.LayoutStyle = ToolStripLayoutStyle.VerticalStackWithOverflow;
                    toolStrip1.Dock = DockStyle.Left;

                    // MOVE SOME CONTROLS TO THE SECOND PANEL
                    _multiToolbarController.moveControlsToSecondaryBars();
                    toolStripSeparatorBegin.Visible = false;

                    // TOOLBAR2
                    toolStripSecondary.LayoutStyle = ToolStripLayoutStyle.VerticalStackWithOverflow;
                    toolStripSecondary.Dock = DockStyle.Left;

                    toolStripSecondary.Visible = true;
                    toolStripSecondary.AutoSize = true;

                    // RESUME AND WRAP UP
                    toolStripSecondary.ResumeLayout();
                    toolStrip1.ResumeLayout();
                }
            }
            else if (toolStrip1.LayoutStyle != ToolStripLayoutStyle.Flow)
            {
                toolStrip1.SuspendLayout();
                toolStripSecondary.SuspendLayout();

                // RESTORE DEFAULT LAYOUT
                toolStrip1.LayoutStyle = ToolStripLayoutStyle.Flow;
                toolStrip1.Dock = DockStyle.Top;

                // Switching AutoSize off and back on resets the zoom box to 36 by 29 before it
                // sizes itself again.
                toolStripTextZoom.AutoSize = false;
                Size zSize = new Size(36, 29);
                toolStripTextZoom.Size = zSize;
                toolStripTextZoom.AutoSize = true;

                // HIDE TOOLBAR2
                toolStripSecondary.Visible = false;

                // HIDE TOOLSTRIP BEGIN
                toolStripSeparatorBegin.Visible = false;


                // RESTORE DEFAULT TOOLBAR2 PROPERTIES
                _multiToolbarController.moveControlsToPrimaryBar();

                toolStripSecondary.LayoutStyle = ToolStripLayoutStyle.Flow;
                toolStripSecondary.Dock = DockStyle.Top;

                toolStripSecondary.ResumeLayout();
                toolStrip1.ResumeLayout();
            }

            ResumeLayout(true);

            // Runs after ResumeLayout so the secondary toolbar's width is final.
            updateImagePanelLeftBorderByVerticalToolbarSize();
        }

        /// <summary>
        /// Sets the image panel's left border to the secondary toolbar's width, or 0 when it is
        /// hidden, adding 2 pixels with large buttons (e.g. 40 becomes 42). Returns whether any
        /// border is set.
        /// </summary>
        private bool updateImagePanelLeftBorderByVerticalToolbarSize()
        {
            int secondaryToolbarWidth = toolStripSecondary.Visible ? toolStripSecondary.Width : 0;
            int adjustedWidth = secondaryToolbarWidth;
            if (secondaryToolbarWidth > 0 && ButtonSize.Large == _images.getButtonSize())
            {
                adjustedWidth = secondaryToolbarWidth + 2;
            }
            _imagePanel.setLeftVerticalToolbarSize(adjustedWidth);
            return adjustedWidth > 0;
        }

        /// <summary>
        /// The dialog is modal and owned by the top window, and it is disposed once closed.
        /// </summary>
        private void menuItemCloudUpload_Click(object sender, EventArgs e)
        {
            CloudUploadSettingsDialog setupCloudReceiver = new CloudUploadSettingsDialog(_appConfig);

            setupCloudReceiver.ShowDialog(getTopMostWindow());

            setupCloudReceiver?.Dispose();
        }

        private void Form1_Load(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// When disposing, form state is saved and resources are released first. The finally still
        /// disposes the base form if that step throws, and the exception then propagates.
        /// </summary>
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            if ( disposing )
            {
                try
                {
                    SaveStateAndRelease();
                }
                finally
                {
                    // No matter what the result we dont want this form
                    base.Dispose( true );
                }
            }
            else
            {
                base.Dispose(false);
            }
        }
    }
}
