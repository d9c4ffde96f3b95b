/*
 * Holds one piece's dimensions, weights and audit data as public fields. id, orderId and status
 * are non-nullable ints, so they read 0 until set, unlike the nullable measurements.
 */
using System;

namespace WELRINO.Base.Models
{
    public class OrderPieces
    {
        public int id;
        public int orderId;
        public decimal? length;
        public decimal? width;
        public decimal? height;
        public decimal? weight;
        public decimal? scaleWeight;
        public decimal? volumetricWeight;
        public string volumetricWeightDescription;
        public string createUser;
        public DateTime? createDate;
        public string modifyUser;
        public DateTime? modifyDate;
        public int status;
        public string memo;
    }
}
