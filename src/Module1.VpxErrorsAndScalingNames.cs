/*
 * Turns VpxEncImpl status values into exceptions carrying localized text from a MessageBundle, and
 * turns ImgScalingMethod values into display names.
 */
using System;
using IXVAVIO;

internal partial class Module1
{
	/// <summary>
	/// Returns silently for Ok. Every other listed status throws a plain Exception whose text is
	/// looked up in the bundle under that status's key, so a caller can pass any encoder status
	/// straight in. ErrorImageAlloc uses the same key as ErrorInit. Any status not listed falls
	/// through to the unknown-error text.
	/// </summary>
	internal static void throwOnVpxEncoderError(VpxEncImpl.Status encStatus, MessageBundle bundle)
	{
		switch (encStatus)
		{
		case VpxEncImpl.Status.Ok:
			return;
		case VpxEncImpl.Status.ErrorFrameRate:
			throw new Exception(bundle.getLocalizedString("VpxEncoderErrorFrameRate"));
		case VpxEncImpl.Status.ErrorCodec:
			throw new Exception(bundle.getLocalizedString("VpxEncoderErrorCodec"));
		case VpxEncImpl.Status.ErrorConfig:
			throw new Exception(bundle.getLocalizedString("VpxEncoderErrorConfig"));
		case VpxEncImpl.Status.ErrorInit:
			throw new Exception(bundle.getLocalizedString("VpxEncoderErrorInit"));
		case VpxEncImpl.Status.ErrorImageAlloc:
			throw new Exception(bundle.getLocalizedString("VpxEncoderErrorInit"));
		case VpxEncImpl.Status.ErrorEncoding:
			throw new Exception(bundle.getLocalizedString("VpxEncoderErrorEncoding"));
		case VpxEncImpl.Status.ErrorFileOpen:
			throw new Exception(bundle.getLocalizedString("VpxEncoderErrorFileOpenFailsGeneric"));
		case VpxEncImpl.Status.ErrorDataWrite:
			throw new Exception(bundle.getLocalizedString("VpxEncoderErrorDataWriteFails"));
		case VpxEncImpl.Status.ErrorTimestamps:
			throw new Exception(bundle.getLocalizedString("VpxEncoderErrorTimestamps"));
		case VpxEncImpl.Status.ErrorNegativeTime:
			throw new Exception(bundle.getLocalizedString("VpxEncoderErrorNegativeTime"));
		case VpxEncImpl.Status.ErrorTimeRunsBackward:
			throw new Exception(bundle.getLocalizedString("VpxEncoderErrorTimeRunsBackward"));
		case VpxEncImpl.Status.ErrorNegativeDuration:
			throw new Exception(bundle.getLocalizedString("VpxEncoderErrorNegativeDuration"));
		case VpxEncImpl.Status.ErrorZeroDuration:
			throw new Exception(bundle.getLocalizedString("VpxEncoderErrorZeroDuration"));
		}
		throw new Exception(bundle.getLocalizedString("VpxEncoderErrorUnknown"));
	}

	/// <summary>
	/// The labels are fixed English text and are not looked up in a bundle. Any value not listed
	/// yields "Unknown".
	/// </summary>
	internal static string getScalingMethodName(ImgScalingMethod method)
	{
		switch (method)
		{
		case ImgScalingMethod.GdiPlus:
			return "GDI+";
		case ImgScalingMethod.BilinearFloat:
			return "Bilinear interpolation (float)";
		case ImgScalingMethod.BilinearInt:
			return "Bilinear interpolation (int)";
		case ImgScalingMethod.BilinearIntSse2:
			return "Bilinear interpolation (int/SSE2)";
		}
		return "Unknown";
	}
}
