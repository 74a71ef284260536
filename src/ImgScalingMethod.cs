namespace IXVAVIO
{
    // Image zoom methods (names: Module1.getScalingMethodName)
    public enum ImgScalingMethod
    {
        /// <summary>
        /// Values follow declaration order, 0 to 3.
        /// </summary>
        GdiPlus,
        BilinearFloat,
        BilinearInt,
        BilinearIntSse2
    }
}
