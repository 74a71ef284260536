using System;
using IXVAVIO;

internal partial class Module1
{
	internal static void throwOnVpxEncoderError(VpxEncImpl.Status encStatus, MessageBundle bundle)
	{
		switch (encStatus)
		{
		case VpxEncImpl.Status.Ok:
			return;
		case VpxEncImpl.Status.ErrorFrameRate:
		{
			string text = "VpxEncoderErrorFrameRate";
			throw new Exception(bundle.getLocalizedString(text));
		}
		case VpxEncImpl.Status.ErrorCodec:
		{
			string text2 = "VpxEncoderErrorCodec";
			throw new Exception(bundle.getLocalizedString(text2));
		}
		case VpxEncImpl.Status.ErrorConfig:
		{
			string text3 = "VpxEncoderErrorConfig";
			throw new Exception(bundle.getLocalizedString(text3));
		}
		case VpxEncImpl.Status.ErrorInit:
		{
			string text4 = "VpxEncoderErrorInit";
			throw new Exception(bundle.getLocalizedString(text4));
		}
		case VpxEncImpl.Status.ErrorImageAlloc:
		{
			string text5 = "VpxEncoderErrorInit";
			throw new Exception(bundle.getLocalizedString(text5));
		}
		case VpxEncImpl.Status.ErrorEncoding:
		{
			string text6 = "VpxEncoderErrorEncoding";
			throw new Exception(bundle.getLocalizedString(text6));
		}
		case VpxEncImpl.Status.ErrorFileOpen:
		{
			string text7 = "VpxEncoderErrorFileOpenFailsGeneric";
			throw new Exception(bundle.getLocalizedString(text7));
		}
		case VpxEncImpl.Status.ErrorDataWrite:
		{
			string text8 = "VpxEncoderErrorDataWriteFails";
			throw new Exception(bundle.getLocalizedString(text8));
		}
		case VpxEncImpl.Status.ErrorTimestamps:
		{
			string text9 = "VpxEncoderErrorTimestamps";
			throw new Exception(bundle.getLocalizedString(text9));
		}
		case VpxEncImpl.Status.ErrorNegativeTime:
		{
			string text10 = "VpxEncoderErrorNegativeTime";
			throw new Exception(bundle.getLocalizedString(text10));
		}
		case VpxEncImpl.Status.ErrorTimeRunsBackward:
		{
			string text11 = "VpxEncoderErrorTimeRunsBackward";
			throw new Exception(bundle.getLocalizedString(text11));
		}
		case VpxEncImpl.Status.ErrorNegativeDuration:
		{
			string text12 = "VpxEncoderErrorNegativeDuration";
			throw new Exception(bundle.getLocalizedString(text12));
		}
		case VpxEncImpl.Status.ErrorZeroDuration:
		{
			string text13 = "VpxEncoderErrorZeroDuration";
			throw new Exception(bundle.getLocalizedString(text13));
		}
		}
		string text14 = "VpxEncoderErrorUnknown";
		throw new Exception(bundle.getLocalizedString(text14));
	}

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
