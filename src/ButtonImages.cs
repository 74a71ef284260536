/*
 * Keeps a normal and a large variant of each toolbar image, fills them from a
 * ComponentResourceManager, and hands out whichever variant matches the current button size. All
 * images are null from construction until load runs, so load has to come before any getter or
 * resolver is used. Changing the size through setButtonSize only affects later getter calls. An
 * image already placed on a control is moved to the other size by one of the resolve methods,
 * which recognise it by object identity and pass unknown images through unchanged.
 */
using System.Reflection.Emit;
using System.Runtime.CompilerServices;

namespace IXVAVIO
{
    public class ButtonImages
    {
        /// <summary>
        /// Selects which variant every size-dependent getter and resolver works with; it starts at
        /// Normal and changes only through setButtonSize.
        /// </summary>
        private ButtonSize _buttonSize;
        /// <summary>
        /// Image fields come in pairs: the name without suffix holds the normal-size image and the
        /// one ending in Large holds its counterpart, and each getter picks one of the pair by
        /// _buttonSize.
        /// </summary>
        private System.Drawing.Image _imgRecOff;
        private System.Drawing.Image _imgRecOffLarge;
        private System.Drawing.Image _imgRecOn;
        private System.Drawing.Image _imgRecOnLarge;
        /// <summary>
        /// Disabled variants of the record images; besides their getters, these four fields are
        /// what isImgAnyOfRecordButtonDisabledImages compares against, in both sizes.
        /// </summary>
        private System.Drawing.Image _imgRecOnDisabled;
        private System.Drawing.Image _imgRecOnDisabledLarge;
        private System.Drawing.Image _imgRecOffDisabled;
        private System.Drawing.Image _imgRecOffDisabledLarge;
        private System.Drawing.Image _imgTrigger;
        private System.Drawing.Image _imgTriggerLarge;
        private System.Drawing.Image _imgCamOn;
        private System.Drawing.Image _imgCamOnLarge;
        private System.Drawing.Image _imgCamOff;
        private System.Drawing.Image _imgCamOffLarge;
        private System.Drawing.Image _imgFolderOn;
        private System.Drawing.Image _imgFolderOnLarge;
        private System.Drawing.Image _imgFolderOff;
        private System.Drawing.Image _imgFolderOffLarge;
        private System.Drawing.Image _imgRamOn;
        private System.Drawing.Image _imgRamOnLarge;
        private System.Drawing.Image _imgRamOff;
        private System.Drawing.Image _imgRamOffLarge;
        private System.Drawing.Image _imgButtonStart;
        private System.Drawing.Image _imgButtonStartLarge;
        private System.Drawing.Image _imgButtonStop;
        private System.Drawing.Image _imgButtonStopLarge;
        /// <summary>
        /// _imgTrashCan and _imgFolder have no large counterpart, so their getters return the same
        /// image whatever the button size.
        /// </summary>
        private System.Drawing.Image _imgTrashCan;
        private System.Drawing.Image _imgFolder;
        private System.Drawing.Image _imgSnapshot;
        private System.Drawing.Image _imgSnapshotLarge;
        private System.Drawing.Image _imgZoomMinus;
        private System.Drawing.Image _imgZoomMinusLarge;
        private System.Drawing.Image _imgZoomPlus;
        private System.Drawing.Image _imgZoomPlusLarge;
        private System.Drawing.Image _imgZoomOrig;
        private System.Drawing.Image _imgZoomOrigLarge;
        private System.Drawing.Image _imgZoomFit;
        private System.Drawing.Image _imgZoomFitLarge;
        private System.Drawing.Image _imgMaxRoi;
        private System.Drawing.Image _imgMaxRoiLarge;
        private System.Drawing.Image _imgPlus;
        private System.Drawing.Image _imgPlusLarge;
        private System.Drawing.Image _imgMinus;
        private System.Drawing.Image _imgMinusLarge;
        private System.Drawing.Image _imgPreviewMax;
        private System.Drawing.Image _imgPreviewMaxLarge;
        private System.Drawing.Image _imgExport;
        private System.Drawing.Image _imgExportLarge;
        private System.Drawing.Image _imgX;
        private System.Drawing.Image _imgXLarge;
        private System.Drawing.Image _imgY;
        private System.Drawing.Image _imgYLarge;
        private System.Drawing.Image _imgPlayBackwards;
        private System.Drawing.Image _imgPlayBackwardsLarge;
        private System.Drawing.Image _imgStepBackwards;
        private System.Drawing.Image _imgStepBackwardsLarge;
        private System.Drawing.Image _imgPause;
        private System.Drawing.Image _imgPauseLarge;
        private System.Drawing.Image _imgStepForwards;
        private System.Drawing.Image _imgStepForwardsLarge;
        private System.Drawing.Image _imgPlayForwards;
        private System.Drawing.Image _imgPlayForwardsLarge;
        private System.Drawing.Image _imgOpenWebCam;
        private System.Drawing.Image _imgOpenWebCamLarge;
        private System.Drawing.Image _imgCloseWebCam;
        private System.Drawing.Image _imgCloseWebCamLarge;

        /// <summary>
        /// Leaves every image null and the size at Normal; the explicit null assignments match the
        /// defaults C# gives fields, so an instance yields no drawable image until load has filled
        /// the fields.
        /// </summary>
        public ButtonImages()
        {
            _buttonSize = ButtonSize.Normal;
            _imgRecOff = null;
            _imgRecOffLarge = null;
            _imgRecOn = null;
            _imgRecOnLarge = null;
            _imgRecOnDisabled = null;
            _imgRecOnDisabledLarge = null;
            _imgRecOffDisabled = null;
            _imgRecOffDisabledLarge = null;
            _imgTrigger = null;
            _imgTriggerLarge = null;
            _imgCamOn = null;
            _imgCamOnLarge = null;
            _imgCamOff = null;
            _imgCamOffLarge = null;
            _imgFolderOn = null;
            _imgFolderOnLarge = null;
            _imgFolderOff = null;
            _imgFolderOffLarge = null;
            _imgRamOn = null;
            _imgRamOnLarge = null;
            _imgRamOff = null;
            _imgRamOffLarge = null;
            _imgButtonStart = null;
            _imgButtonStartLarge = null;
            _imgButtonStop = null;
            _imgButtonStopLarge = null;
            _imgTrashCan = null;
            _imgFolder = null;
            _imgSnapshot = null;
            _imgSnapshotLarge = null;
            _imgZoomMinus = null;
            _imgZoomMinusLarge = null;
            _imgZoomPlus = null;
            _imgZoomPlusLarge = null;
            _imgZoomOrig = null;
            _imgZoomOrigLarge = null;
            _imgZoomFit = null;
            _imgZoomFitLarge = null;
            _imgMaxRoi = null;
            _imgMaxRoiLarge = null;
            _imgPlus = null;
            _imgPlusLarge = null;
            _imgMinus = null;
            _imgMinusLarge = null;
            _imgPreviewMax = null;
            _imgPreviewMaxLarge = null;
            _imgExport = null;
            _imgExportLarge = null;
            _imgX = null;
            _imgXLarge = null;
            _imgY = null;
            _imgYLarge = null;
            _imgPlayBackwards = null;
            _imgPlayBackwardsLarge = null;
            _imgStepBackwards = null;
            _imgStepBackwardsLarge = null;
            _imgPause = null;
            _imgPauseLarge = null;
            _imgStepForwards = null;
            _imgStepForwardsLarge = null;
            _imgPlayForwards = null;
            _imgPlayForwardsLarge = null;
            _imgOpenWebCam = null;
            _imgOpenWebCamLarge = null;
            _imgCloseWebCam = null;
            _imgCloseWebCamLarge = null;
        }

        /// <summary>
        /// Fetches every image by its resource name and casts it to Image. A name the resource
        /// manager cannot find yields null, which the cast lets through, so that field and any
        /// getter reading it stay null. A resource of another type throws InvalidCastException at
        /// its cast, and the fields after it keep their previous values. Calling load again
        /// replaces all references, after which images handed out earlier no longer match in the
        /// reference checks of the resolve methods.
        /// </summary>
        public void load(System.ComponentModel.ComponentResourceManager resources)
        {
            // Normal-size images of several buttons come from keys ending in .Image of tool strip
            // buttons, while the large ones and the remaining states come from keys ending in
            // .InitialImage. The key strings must match the resource file exactly, since a
            // mismatch only shows up as a null image.
            _imgRecOff = ((System.Drawing.Image)(resources.GetObject("toolStripButtonVideoRec.Image")));
            _imgRecOffLarge = ((System.Drawing.Image)(resources.GetObject("pictureBoxRecOffLarge.InitialImage")));
            _imgRecOn = ((System.Drawing.Image)(resources.GetObject("pictureBoxRecOn.InitialImage")));
            _imgRecOnLarge = ((System.Drawing.Image)(resources.GetObject("pictureBoxRecOnLarge.InitialImage")));
            _imgRecOnDisabled = ((System.Drawing.Image)(resources.GetObject("pictureBoxRecOnDisabled.InitialImage")));
            _imgRecOnDisabledLarge = ((System.Drawing.Image)(resources.GetObject("pictureBoxRecOnDisabledLarge.InitialImage")));
            _imgRecOffDisabled = ((System.Drawing.Image)(resources.GetObject("pictureBoxRecOffDisabled.InitialImage")));
            _imgRecOffDisabledLarge = ((System.Drawing.Image)(resources.GetObject("pictureBoxRecOffDisabledLarge.InitialImage")));
            _imgTrigger = ((System.Drawing.Image)(resources.GetObject("pictureBoxTrigger.InitialImage")));
            _imgTriggerLarge = ((System.Drawing.Image)(resources.GetObject("pictureBoxTriggerLarge.InitialImage")));
            _imgCamOff = ((System.Drawing.Image)(resources.GetObject("toolStripButtonSrcCam.Image")));
            _imgCamOffLarge = ((System.Drawing.Image)(resources.GetObject("pictureBoxCamOffLarge.InitialImage")));
            _imgCamOn = ((System.Drawing.Image)(resources.GetObject("pictureBoxCamOn.InitialImage")));
            _imgCamOnLarge = ((System.Drawing.Image)(resources.GetObject("pictureBoxCamOnLarge.InitialImage")));
            _imgFolderOff = ((System.Drawing.Image)(resources.GetObject("toolStripButtonSrcFolder.Image")));
            _imgFolderOffLarge = ((System.Drawing.Image)(resources.GetObject("pictureBoxFolderOffLarge.InitialImage")));
            _imgFolderOn = ((System.Drawing.Image)(resources.GetObject("pictureBoxFolderOpen.InitialImage")));
            _imgFolderOnLarge = ((System.Drawing.Image)(resources.GetObject("pictureBoxFolderOnLarge.InitialImage")));
            _imgRamOff = ((System.Drawing.Image)(resources.GetObject("toolStripButtonSrcRam.Image")));
            _imgRamOffLarge = ((System.Drawing.Image)(resources.GetObject("pictureBoxRamOffLarge.InitialImage")));
            _imgRamOn = ((System.Drawing.Image)(resources.GetObject("pictureBoxRamOn.InitialImage")));
            _imgRamOnLarge = ((System.Drawing.Image)(resources.GetObject("pictureBoxRamOnLarge.InitialImage")));
            _imgButtonStart = ((System.Drawing.Image)(resources.GetObject("toolStripButtonStartStop.Image")));
            _imgButtonStartLarge = ((System.Drawing.Image)(resources.GetObject("pictureBoxStartLarge.InitialImage")));
            _imgButtonStop = ((System.Drawing.Image)(resources.GetObject("pictureBoxStopButton.InitialImage")));
            _imgButtonStopLarge = ((System.Drawing.Image)(resources.GetObject("pictureBoxStopLarge.InitialImage")));
            // Trash can and folder icon are loaded in one size only, matching their
            // size-independent getters.
            _imgTrashCan = ((System.Drawing.Image)(resources.GetObject("pictureBoxTrashCan.InitialImage")));
            _imgFolder = ((System.Drawing.Image)(resources.GetObject("pictureBoxFolder.InitialImage")));
            _imgSnapshot = ((System.Drawing.Image)(resources.GetObject("toolStripButtonSnapshot.Image")));
            _imgSnapshotLarge = ((System.Drawing.Image)(resources.GetObject("pictureBoxSnapshotLarge.InitialImage")));
            _imgZoomMinus = ((System.Drawing.Image)(resources.GetObject("toolStripButtonZoomMinus.Image")));
            _imgZoomMinusLarge = ((System.Drawing.Image)(resources.GetObject("pictureBoxZoomMinusLarge.InitialImage")));
            _imgZoomPlus = ((System.Drawing.Image)(resources.GetObject("toolStripButtonZoomPlus.Image")));
            _imgZoomPlusLarge = ((System.Drawing.Image)(resources.GetObject("pictureBoxZoomPlusLarge.InitialImage")));
            _imgZoomOrig = ((System.Drawing.Image)(resources.GetObject("toolStripButtonZoom100.Image")));
            _imgZoomOrigLarge = ((System.Drawing.Image)(resources.GetObject("pictureBoxZoomResetLarge.InitialImage")));
            _imgZoomFit = ((System.Drawing.Image)(resources.GetObject("toolStripButtonZoomFit.Image")));
            _imgZoomFitLarge = ((System.Drawing.Image)(resources.GetObject("pictureBoxZoomFitLarge.InitialImage")));
            _imgMaxRoi = ((System.Drawing.Image)(resources.GetObject("toolStripButtonMaxROI.Image")));
            _imgMaxRoiLarge = ((System.Drawing.Image)(resources.GetObject("pictureBoxMaxRoiLarge.InitialImage")));
            _imgPlus = ((System.Drawing.Image)(resources.GetObject("toolStripButtonPreviewPlus.Image")));
            _imgPlusLarge = ((System.Drawing.Image)(resources.GetObject("pictureBoxPlusLarge.InitialImage")));
            _imgMinus = ((System.Drawing.Image)(resources.GetObject("toolStripButtonPreviewMinus.Image")));
            _imgMinusLarge = ((System.Drawing.Image)(resources.GetObject("pictureBoxMinusLarge.InitialImage")));
            _imgPreviewMax = ((System.Drawing.Image)(resources.GetObject("toolStripButtonPreviewMax.Image")));
            _imgPreviewMaxLarge = ((System.Drawing.Image)(resources.GetObject("pictureBoxMaxLarge.InitialImage")));
            _imgPlayBackwards = ((System.Drawing.Image)(resources.GetObject("toolStripButtonPlayBackward.Image")));
            _imgPlayBackwardsLarge = ((System.Drawing.Image)(resources.GetObject("pictureBoxPlayBackwardLarge.InitialImage")));
            _imgStepBackwards = ((System.Drawing.Image)(resources.GetObject("toolStripButtonPrev.Image")));
            _imgStepBackwardsLarge = ((System.Drawing.Image)(resources.GetObject("pictureBoxPrevLarge.InitialImage")));
            _imgPause = ((System.Drawing.Image)(resources.GetObject("toolStripButtonPause.Image")));
            _imgPauseLarge = ((System.Drawing.Image)(resources.GetObject("pictureBoxPauseLarge.InitialImage")));
            _imgStepForwards = ((System.Drawing.Image)(resources.GetObject("toolStripButtonNext.Image")));
            _imgStepForwardsLarge = ((System.Drawing.Image)(resources.GetObject("pictureBoxNextLarge.InitialImage")));
            _imgPlayForwards = ((System.Drawing.Image)(resources.GetObject("toolStripButtonPlayForward.Image")));
            _imgPlayForwardsLarge = ((System.Drawing.Image)(resources.GetObject("pictureBoxPlayForwardLarge.InitialImage")));
            _imgExport = ((System.Drawing.Image)(resources.GetObject("toolStripButtonExport.Image")));
            _imgExportLarge = ((System.Drawing.Image)(resources.GetObject("pictureBoxExportLarge.InitialImage")));
            _imgX = ((System.Drawing.Image)(resources.GetObject("toolStripButtonGridX.Image")));
            _imgXLarge = ((System.Drawing.Image)(resources.GetObject("pictureBoxXLarge.InitialImage")));
            _imgY = ((System.Drawing.Image)(resources.GetObject("toolStripButtonGridY.Image")));
            _imgYLarge = ((System.Drawing.Image)(resources.GetObject("pictureBoxYLarge.InitialImage")));
            // Unlike most pairs, both web cam sizes come from picture box keys, a small one and a
            // large one.
            _imgOpenWebCam = ((System.Drawing.Image)(resources.GetObject("pictureBoxOpenWebCamSmall.InitialImage")));
            _imgOpenWebCamLarge = ((System.Drawing.Image)(resources.GetObject("pictureBoxOpenWebCamLarge.InitialImage")));
            _imgCloseWebCam = ((System.Drawing.Image)(resources.GetObject("pictureBoxCloseWebCamSmall.InitialImage")));
            _imgCloseWebCamLarge = ((System.Drawing.Image)(resources.GetObject("pictureBoxCloseWebCamLarge.InitialImage")));
        }

        /// <summary>
        /// Returns the size the getters currently resolve against.
        /// </summary>
        public ButtonSize getButtonSize()
        {
            return _buttonSize;
        }

        /// <summary>
        /// Switching the size does not touch images already assigned to controls; those keep the
        /// old variant until they are passed through the matching resolve method.
        /// </summary>
        public void setButtonSize(ButtonSize buttonSize)
        {
            _buttonSize = buttonSize;
        }

        // Häufig verwendete Resolver-Funktionen

        public System.Drawing.Image getImgRecOff()
        {
            // Any size other than Normal yields the large image; the other size-dependent getters
            // use the same test.
            return (_buttonSize == ButtonSize.Normal ? _imgRecOff : _imgRecOffLarge);
        }

        public System.Drawing.Image getImgRecOn()
        {
            return (_buttonSize == ButtonSize.Normal ? _imgRecOn : _imgRecOnLarge);
        }

        public System.Drawing.Image getImgRecOffDisabled()
        {
            return (_buttonSize == ButtonSize.Normal ? _imgRecOffDisabled : _imgRecOffDisabledLarge);
        }

        public System.Drawing.Image getImgRecOnDisabled()
        {
            return (_buttonSize == ButtonSize.Normal ? _imgRecOnDisabled : _imgRecOnDisabledLarge);
        }

        /// <summary>
        /// Maps an image currently shown on the record button to the same state in the current
        /// size. For example, with the size set to Large, passing _imgRecOn returns _imgRecOnLarge;
        /// passing that result again matches none of the small images and comes back unchanged, so
        /// repeated calls are harmless. Matching is by reference, so only the exact instances held
        /// here are recognised, not equal-looking copies.
        /// </summary>
        public System.Drawing.Image resolveRecordButtonImage(System.Drawing.Image pImgCurrent)
        {
            // The switch matches only Normal and Large; any other size value skips both blocks and
            // reaches the final return.
            switch (_buttonSize)
            {
                // Under Large only the four normal-size record images are checked, each mapped to
                // its large twin; the state (on, off, enabled or disabled) is kept.
                case ButtonSize.Large:
                    // Anpassung zu den kleineren Bildern.
                    if (ReferenceEquals(pImgCurrent, _imgRecOff))
                    {
                        return _imgRecOffLarge;
                    }
                    else if (ReferenceEquals(pImgCurrent, _imgRecOn))
                    {
                        return _imgRecOnLarge;
                    }
                    else if (ReferenceEquals(pImgCurrent, _imgRecOnDisabled))
                    {
                        return _imgRecOnDisabledLarge;
                    }
                    else if (ReferenceEquals(pImgCurrent, _imgRecOffDisabled))
                    {
                        return _imgRecOffDisabledLarge;
                    }
                    break;
                // Under Normal the direction reverses: the four large record images are checked
                // and mapped back to their normal-size versions.
                case ButtonSize.Normal:
                    // Anpassung zu den größeren Bildern.
                    if (ReferenceEquals(pImgCurrent, _imgRecOffLarge))
                    {
                        return _imgRecOff;
                    }
                    else if (ReferenceEquals(pImgCurrent, _imgRecOnLarge))
                    {
                        return _imgRecOn;
                    }
                    else if (ReferenceEquals(pImgCurrent, _imgRecOnDisabledLarge))
                    {
                        return _imgRecOnDisabled;
                    }
                    else if (ReferenceEquals(pImgCurrent, _imgRecOffDisabledLarge))
                    {
                        return _imgRecOffDisabled;
                    }
                    break;
            }
            // Reached when no branch matched, including an image from another button or one
            // already in the current size, so the caller's image is kept as it is.
            return pImgCurrent;
        }

        /// <summary>
        /// Tells whether the image is any of the four disabled record images, normal or large,
        /// independent of the current size. Before load every field is null, so a null argument
        /// then compares equal and the result is true.
        /// </summary>
        public bool isImgAnyOfRecordButtonDisabledImages(System.Drawing.Image pImgCurrent)
        {
            return (ReferenceEquals(pImgCurrent, _imgRecOnDisabled) ||
                    ReferenceEquals(pImgCurrent, _imgRecOnDisabledLarge) ||
                    ReferenceEquals(pImgCurrent, _imgRecOffDisabled) ||
                    ReferenceEquals(pImgCurrent, _imgRecOffDisabledLarge));
        }

        /// <summary>
        /// No resolve method here covers the trigger image, so a control showing it is brought to a
        /// new size by calling this getter again.
        /// </summary>
        public System.Drawing.Image getImgTrigger()
        {
            return (_buttonSize == ButtonSize.Normal ? _imgTrigger : _imgTriggerLarge);
        }

        /// <summary>
        /// Camera on/off pair; resolveCameraButtonImage converts between these two and their large
        /// forms.
        /// </summary>
        public System.Drawing.Image getImgCameraOn()
        {
            return (_buttonSize == ButtonSize.Normal ? _imgCamOn : _imgCamOnLarge);
        }

        public System.Drawing.Image getImgCameraOff()
        {
            return (_buttonSize == ButtonSize.Normal ? _imgCamOff : _imgCamOffLarge);
        }

        /// <summary>
        /// Same scheme as the record resolver with two states: under Large, _imgCamOn becomes
        /// _imgCamOnLarge and _imgCamOff becomes _imgCamOffLarge; under Normal the large ones map
        /// back. Any other image, including one already in the current size, is returned untouched.
        /// </summary>
        public System.Drawing.Image resolveCameraButtonImage(System.Drawing.Image pImgCurrent)
        {
            switch (_buttonSize)
            {
                case ButtonSize.Large:
                    if (ReferenceEquals(pImgCurrent, _imgCamOn))
                    {
                        return _imgCamOnLarge;
                    }
                    else if (ReferenceEquals(pImgCurrent, _imgCamOff))
                    {
                        return _imgCamOffLarge;
                    }
                    break;
                case ButtonSize.Normal:
                    // Anpassung zu den größeren Bildern.
                    if (ReferenceEquals(pImgCurrent, _imgCamOnLarge))
                    {
                        return _imgCamOn;
                    }
                    else if (ReferenceEquals(pImgCurrent, _imgCamOffLarge))
                    {
                        return _imgCamOff;
                    }
                    break;
            }
            return pImgCurrent;
        }

        /// <summary>
        /// Folder-source pair; the off image comes from the folder tool strip key, the on image
        /// from a picture box key, and resolveSrcFolderButtonImage switches either between sizes.
        /// </summary>
        public System.Drawing.Image getImgFolderOn()
        {
            return (_buttonSize == ButtonSize.Normal ? _imgFolderOn : _imgFolderOnLarge);
        }

        public System.Drawing.Image getImgFolderOff()
        {
            return (_buttonSize == ButtonSize.Normal ? _imgFolderOff : _imgFolderOffLarge);
        }

        /// <summary>
        /// Translates the folder-source button image by identity: small to large under Large, large
        /// to small under Normal, anything else through unchanged.
        /// </summary>
        public System.Drawing.Image resolveSrcFolderButtonImage(System.Drawing.Image pImgCurrent)
        {
            switch (_buttonSize)
            {
                case ButtonSize.Large:
                    if (ReferenceEquals(pImgCurrent, _imgFolderOn))
                    {
                        return _imgFolderOnLarge;
                    }
                    else if (ReferenceEquals(pImgCurrent, _imgFolderOff))
                    {
                        return _imgFolderOffLarge;
                    }
                    break;
                case ButtonSize.Normal:
                    // Anpassung zu den größeren Bildern.
                    if (ReferenceEquals(pImgCurrent, _imgFolderOnLarge))
                    {
                        return _imgFolderOn;
                    }
                    else if (ReferenceEquals(pImgCurrent, _imgFolderOffLarge))
                    {
                        return _imgFolderOff;
                    }
                    break;
            }
            return pImgCurrent;
        }

        /// <summary>
        /// Pair for the Ram source button, translated across sizes by resolveSrcRamButtonImage.
        /// </summary>
        public System.Drawing.Image getImgRamOn()
        {
            return (_buttonSize == ButtonSize.Normal ? _imgRamOn : _imgRamOnLarge);
        }

        public System.Drawing.Image getImgRamOff()
        {
            return (_buttonSize == ButtonSize.Normal ? _imgRamOff : _imgRamOffLarge);
        }

        /// <summary>
        /// Works like the folder resolver for the Ram pair; an on image is only ever mapped to the
        /// other size of on, never to off, and likewise for off.
        /// </summary>
        public System.Drawing.Image resolveSrcRamButtonImage(System.Drawing.Image pImgCurrent)
        {
            switch (_buttonSize)
            {
                case ButtonSize.Large:
                    if (ReferenceEquals(pImgCurrent, _imgRamOn))
                    {
                        return _imgRamOnLarge;
                    }
                    else if (ReferenceEquals(pImgCurrent, _imgRamOff))
                    {
                        return _imgRamOffLarge;
                    }
                    break;
                case ButtonSize.Normal:
                    // Anpassung zu den größeren Bildern.
                    if (ReferenceEquals(pImgCurrent, _imgRamOnLarge))
                    {
                        return _imgRamOn;
                    }
                    else if (ReferenceEquals(pImgCurrent, _imgRamOffLarge))
                    {
                        return _imgRamOff;
                    }
                    break;
            }
            return pImgCurrent;
        }

        /// <summary>
        /// Start and stop share one button; the resolver below keeps whichever of the two is shown
        /// while swapping its size.
        /// </summary>
        public System.Drawing.Image getImgButtonStart()
        {
            return (_buttonSize == ButtonSize.Normal ? _imgButtonStart : _imgButtonStartLarge);
        }

        public System.Drawing.Image getImgButtonStop()
        {
            return (_buttonSize == ButtonSize.Normal ? _imgButtonStop : _imgButtonStopLarge);
        }

        /// <summary>
        /// Given _imgButtonStop while the size is Large, returns _imgButtonStopLarge; given
        /// _imgButtonStopLarge while Normal, returns _imgButtonStop. The start image follows the
        /// same pattern, and unmatched images come back as passed in.
        /// </summary>
        public System.Drawing.Image resolveStartStopButtonImg(System.Drawing.Image pImgCurrent)
        {
            switch (_buttonSize)
            {
                case ButtonSize.Large:
                    if (ReferenceEquals(pImgCurrent, _imgButtonStart))
                    {
                        return _imgButtonStartLarge;
                    }
                    else if (ReferenceEquals(pImgCurrent, _imgButtonStop))
                    {
                        return _imgButtonStopLarge;
                    }
                    break;
                case ButtonSize.Normal:
                    // Anpassung zu den größeren Bildern.
                    if (ReferenceEquals(pImgCurrent, _imgButtonStartLarge))
                    {
                        return _imgButtonStart;
                    }
                    else if (ReferenceEquals(pImgCurrent, _imgButtonStopLarge))
                    {
                        return _imgButtonStop;
                    }
                    break;
            }
            return pImgCurrent;
        }

        /// <summary>
        /// Single-size image; _buttonSize is ignored.
        /// </summary>
        public System.Drawing.Image getImgTrashCan()
        {
            return _imgTrashCan;
        }

        /// <summary>
        /// Also single-size, backed by the picture box folder image and separate from the
        /// folder-source button images.
        /// </summary>
        public System.Drawing.Image getImgFolderIcon()
        {
            return _imgFolder;
        }

        /// <summary>
        /// From here on the getters have no resolve counterpart; each picks its variant by the size
        /// at the moment of the call.
        /// </summary>
        public System.Drawing.Image getImgSnapshot()
        {
            return (_buttonSize == ButtonSize.Normal ? _imgSnapshot : _imgSnapshotLarge);
        }

        public System.Drawing.Image getImgZoomMinus()
        {
            return (_buttonSize == ButtonSize.Normal ? _imgZoomMinus : _imgZoomMinusLarge);
        }

        public System.Drawing.Image getImgZoomPlus()
        {
            return (_buttonSize == ButtonSize.Normal ? _imgZoomPlus : _imgZoomPlusLarge);
        }

        /// <summary>
        /// Zoom reset is backed by the ZoomOrig fields, loaded from the zoom 100 tool strip key and
        /// the zoom reset picture box key.
        /// </summary>
        public System.Drawing.Image getImgZoomReset()
        {
            return (_buttonSize == ButtonSize.Normal ? _imgZoomOrig : _imgZoomOrigLarge);
        }

        public System.Drawing.Image getImgZoomFit()
        {
            return (_buttonSize == ButtonSize.Normal ? _imgZoomFit : _imgZoomFitLarge);
        }

        public System.Drawing.Image getImgMaxROI()
        {
            return (_buttonSize == ButtonSize.Normal ? _imgMaxRoi : _imgMaxRoiLarge);
        }

        /// <summary>
        /// Plus and minus come from the preview plus and preview minus tool strip keys, so they are
        /// distinct instances from the zoom plus and minus images.
        /// </summary>
        public System.Drawing.Image getImgPlus()
        {
            return (_buttonSize == ButtonSize.Normal ? _imgPlus : _imgPlusLarge);
        }

        public System.Drawing.Image getImgMinus()
        {
            return (_buttonSize == ButtonSize.Normal ? _imgMinus : _imgMinusLarge);
        }

        public System.Drawing.Image getImgPreviewMax()
        {
            return (_buttonSize == ButtonSize.Normal ? _imgPreviewMax : _imgPreviewMaxLarge);
        }

        /// <summary>
        /// Playback getters share the same Normal-or-large test; none of them has a resolver, so a
        /// size change needs a fresh call.
        /// </summary>
        public System.Drawing.Image getImgPlayBackwards()
        {
            return (_buttonSize == ButtonSize.Normal ? _imgPlayBackwards : _imgPlayBackwardsLarge);
        }

        public System.Drawing.Image getImgStepBack()
        {
            return (_buttonSize == ButtonSize.Normal ? _imgStepBackwards : _imgStepBackwardsLarge);
        }

        public System.Drawing.Image getImgPause()
        {
            return (_buttonSize == ButtonSize.Normal ? _imgPause : _imgPauseLarge);
        }

        public System.Drawing.Image getImgStepForward()
        {
            return (_buttonSize == ButtonSize.Normal ? _imgStepForwards : _imgStepForwardsLarge);
        }

        public System.Drawing.Image getImgPlayForwards()
        {
            return (_buttonSize == ButtonSize.Normal ? _imgPlayForwards : _imgPlayForwardsLarge);
        }

        public System.Drawing.Image getImgExport()
        {
            return (_buttonSize == ButtonSize.Normal ? _imgExport : _imgExportLarge);
        }

        /// <summary>
        /// Grid X and Y images are backed by the fields _imgX and _imgY and their large forms.
        /// </summary>
        public System.Drawing.Image getImgGridX()
        {
            return (_buttonSize == ButtonSize.Normal ? _imgX : _imgXLarge);
        }

        public System.Drawing.Image getImgGridY()
        {
            return (_buttonSize == ButtonSize.Normal ? _imgY : _imgYLarge);
        }

        // WebCam-Funktionen: Start und Stopp

        public System.Drawing.Image getImgOpenWebCam()
        {
            // Open and close web cam images form the pair handled by resolveWebCamButtonImage.
            return (_buttonSize == ButtonSize.Normal ? _imgOpenWebCam : _imgOpenWebCamLarge);
        }

        /// <summary>
        /// Returns the normal-size open image whatever _buttonSize is; since the resolver matches
        /// by reference, this is the instance that resolveWebCamButtonImage turns into the large
        /// one under Large.
        /// </summary>
        public System.Drawing.Image getImgOpenWebCamInitialSmallImage()
        {
            return _imgOpenWebCam;
        }

        /// <summary>
        /// Counterpart of getImgOpenWebCam for the close state, chosen by the same size test.
        /// </summary>
        public System.Drawing.Image getImgCloseWebCam()
        {
            return (_buttonSize == ButtonSize.Normal ? _imgCloseWebCam : _imgCloseWebCamLarge);
        }

        /// <summary>
        /// Converts the web cam button image across sizes by identity, like the camera resolver:
        /// under Large, _imgOpenWebCam becomes _imgOpenWebCamLarge and _imgCloseWebCam becomes
        /// _imgCloseWebCamLarge; under Normal the mapping runs the other way.
        /// </summary>
        public System.Drawing.Image resolveWebCamButtonImage(System.Drawing.Image pImgCurrent)
        {
            switch (_buttonSize)
            {
                case ButtonSize.Large:
                    // Anpassung zu den kleineren Bildern.
                    if (ReferenceEquals(pImgCurrent, _imgOpenWebCam))
                    {
                        return _imgOpenWebCamLarge;
                    }
                    else if (ReferenceEquals(pImgCurrent, _imgCloseWebCam))
                    {
                        return _imgCloseWebCamLarge;
                    }
                    break;
                case ButtonSize.Normal:
                    // Anpassung zu den größeren Bildern.
                    if (ReferenceEquals(pImgCurrent, _imgOpenWebCamLarge))
                    {
                        return _imgOpenWebCam;
                    }
                    else if (ReferenceEquals(pImgCurrent, _imgCloseWebCamLarge))
                    {
                        return _imgCloseWebCam;
                    }
                    break;
            }
            // Fallback for unmatched images and for a size value outside both cases.
            return pImgCurrent;
        }

        // Hilfsmethode – generische Auflösung auf Basis zweier Bildschaltflächen.

        private System.Drawing.Image getImgByButtonSize(System.Drawing.Image imgNormal, System.Drawing.Image imgLarge)
        {
            // Applies the same Normal-versus-other test as the public getters to an arbitrary pair
            // of images; with any size other than Normal it returns imgLarge even when that is
            // null.
            return (_buttonSize == ButtonSize.Normal ? imgNormal : imgLarge);
        }
    }
}
