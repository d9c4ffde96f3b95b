/*
 * Carries the data for creating one order: client and product, weights and dimensions, the fee
 * breakdown, receiver and sender details, reference numbers, dates and per-piece lists. Members
 * are public fields, not properties, so assigning them raises no change notification. Nothing here
 * validates or derives any value.
 */
using System;
using System.Collections.Generic;

namespace WELRINO.Base.Models
{
    /// <summary>
    ///     新建订单 ViewModel
    /// </summary>
    public class OrderAddParam
    {
        public int? clientId;
        public string expressModelCode;
        public int? cargoType;
        public int? serviceProviderId;
        /// <summary>
        /// weight, scaleWeight and volumetricWeight are stored independently; nothing here derives
        /// one from another or from length, width and height.
        /// </summary>
        public decimal? weight;
        public decimal? scaleWeight;
        public decimal? volumetricWeight;
        public decimal? volumetricWeightRatio;
        public int? volumetricWeightType;
        public int? volumetricWeightMode;
        public string volumetricWeightDescription;
        public decimal? length;
        public decimal? width;
        public decimal? height;
        public decimal? volume;
        /// <summary>
        /// totalAmount is not computed from the individual fees below; a caller that changes a fee
        /// must update it itself.
        /// </summary>
        public decimal? totalAmount;
        public decimal? baseFee;
        public decimal? fuelFee;
        public decimal? customsFee;
        public decimal? pickFee;
        public decimal? shipFee;
        public decimal? packFee;
        public decimal? checkFee;
        public decimal? remoteFee;
        public decimal? otherFee;
        public decimal? insuranceFee;
        public decimal? discount;
        public string des;
        public string receiverName;
        public string receiverUnit;
        public string receiverAddr;
        public string receiverCity;
        public string receiverPostcode;
        public string receiverProvince;
        public string receiverCountry;
        public string receiverPhone;
        public string receiverSms;
        public string receiverEmail;
        public string receiverIdNumber;
        public string receiverTaxNumber;
        public string waybillNum;
        public string referNum;
        public string transferNum;
        public string customsNum;
        public int? pieces;
        public DateTime? outDate;
        public DateTime? signDate;
        public string source;
        public string operMemo;
        public string memo;
        public string managerName;
        public string trackingNetwork;
        public int? serviceTypeId;
        /// <summary>
        /// Both lists default to null, not empty; code that adds items must create the list first.
        /// </summary>
        public List<Cargo> cargoList;
        public List<OrderPieces> orderPiecesList;

        public string senderName;
        public string senderUnit;
        public string senderAddr;
        public string senderCity;
        public string senderPostcode;
        public string senderProvince;
        public string senderCountry;
        public string senderPhone;
        public string senderSms;
        public string senderEmail;
    }
}
