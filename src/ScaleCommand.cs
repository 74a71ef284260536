/*
 * Holds one scaling job: a source region, a target region and a scaling method. Both ImgRect
 * values live in 32-byte blocks on NativeHeap so their pointers can be handed to native scaling
 * code. Each instance owns its two blocks; copyValuesFrom copies rectangle contents rather than
 * pointers, and Dispose frees the blocks.
 */
using System;
using System.Runtime.InteropServices;
namespace IXVAVIO{
public unsafe partial class ScaleCommand:IDisposable
    {
	private unsafe ImgRect* _pScaleSrc;

	private unsafe ImgRect* _pScaleTgt;

	private ImgScalingMethod _scalingMethod;

	public unsafe ScaleCommand()
	{
		this._pScaleSrc = (ImgRect*)NativeHeap.alloc(32uL);
		this._pScaleTgt = (ImgRect*)NativeHeap.alloc(32uL);
		*this._pScaleSrc = new ImgRect();
		*this._pScaleTgt = new ImgRect();
		this._scalingMethod = ImgScalingMethod.BilinearFloat;
	}
	public unsafe void copyValuesFrom(ScaleCommand other)
	{
		*this._pScaleSrc = *other._pScaleSrc;
		*this._pScaleTgt = *other._pScaleTgt;
		this._scalingMethod = other._scalingMethod;
	}
	public unsafe void setSourceRegion(ImgRect region)
	{
		*this._pScaleSrc = region;
	}
	public unsafe void setTargetRegion(ImgRect region)
	{
		*this._pScaleTgt = region;
	}

	/// <summary>
	/// Each pointer is nulled after freeing, so a repeated Dispose frees nothing twice.
	/// </summary>
	private unsafe void freeRegions()
	{
		ImgRect* ptr = this._pScaleSrc;
		if (ptr != null)
		{
			NativeHeap.delete(ptr, 32uL);
			this._pScaleSrc = null;
		}
		ptr = this._pScaleTgt;
		if (ptr != null)
		{
			NativeHeap.delete(ptr, 32uL);
			this._pScaleTgt = null;
		}
	}
	/// <summary>
	/// Points into memory owned by this command, which becomes invalid once the command is
	/// disposed.
	/// </summary>
	public unsafe ImgRect* getSourceRegion()
	{
		return this._pScaleSrc;
	}
	public unsafe ImgRect* getTargetRegion()
	{
		return this._pScaleTgt;
	}
	public void setImageScalingMethod(ImgScalingMethod method)
	{
		this._scalingMethod = method;
	}
	public ImgScalingMethod getImageScalingMethod()
	{
		return this._scalingMethod;
	}
	protected unsafe virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
	{
		if (disposing)
		{
			this.freeRegions();
		}
	}
	public void Dispose()
	{
		this.Dispose(true);
		GC.SuppressFinalize(this);
	}
}
}
