/*
 * Carries one parcel reported by a weighing device: dimensions, weight, barcode and an image file
 * reference.
 */
namespace Common.Model
{
    /// <summary>
    /// 设备送来的一件包裹：长宽高、重量、条码和图片文件。
    /// </summary>
    public class WeightData
    {
        public decimal Length { get; set; }

        public decimal Width { get; set; }

        public decimal Height { get; set; }

        public decimal Weight { get; set; }

        public string Barcode { get; set; }

        public string Image { get; set; }
    }
}
