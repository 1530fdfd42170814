/*
 * Carries the article, ventilation codes, serial or lot, stock, casier and quantity picked during
 * a stock movement. AutoMapper maps article, ventilation and serial-lot data into it and maps it
 * out to the confirmation and change-stock view models and to ArtIdRefVentilLotStock.
 * HomeViewModel receives it by injection and calls Reset when it is given the Start parameter, so
 * each new run begins from empty values. The two text properties are computed on every read from
 * the current field values.
 */
using SOLRELIO.GalreVik.Mobile.Common.AppHelpers;
using SOLRELIO.GalreVik.Mobile.Common.Models;
using GarmeLio.ViewModels;
using System;

namespace GarmeLio.Models
{
    /// <summary>
    /// The local storage implementation of the past document
    /// </summary>
    public class LocalStore : IArtIdRefVentilLotStock, IStockCasier
    {
        #region Properties
        public Guid IdArticle { get; set; }
        public string RefArticle { get; set; }
        public bool NumSerieRequis { get; set; }
        public bool NumLotRequis { get; set; }
        public bool GererDLC { get; set; }
        public string Libelle { get; set; }
        public string CodeVentil1 { get; set; }
        public string CodeVentil2 { get; set; }
        public string CodeVentil3 { get; set; }
        public string NumSerie { get; set; }
        public string NumLot { get; set; }
        public string CodeStock { get; set; }
        public string CodeCasier { get; set; }

        /// <summary>
        /// A second stock and casier pair, kept apart from this object's own CodeStock and
        /// CodeCasier; Reset sets it to null.
        /// </summary>
        public IStockCasier StockCasierTo { get; set; }

        /// <summary>
        /// Computed on every read, so it reflects whichever Libelle and ventilation codes are set
        /// at that moment.
        /// </summary>
        public string LibelleAndVentilText => FormatHelper.LibelleAndVentilText(Libelle,
            CodeVentil1, CodeVentil2, CodeVentil3);

        /// <summary>
        /// Return "SL : n° serial / lot" or "DL : n° serial [DLC]" (Serial or DLC/Lot) depending on gererDLC
        /// </summary>
        public string SerialLotText
        {
            get
            {
                if (!this.GererDLC)
                {
                    return FormatHelper.SerialLotText(NumSerie, NumLot, false);
                }

                return FormatHelper.DlcLotText(NumSerie, NumLot, false);
            }
        }

        public decimal Qu { get; set; }
        #endregion Properties

        #region Internal methods
        /// <summary>
        /// Reset each field
        /// </summary>
        internal void Reset()
        {
            // Strings are reset to empty rather than null, the identifier to Guid.Empty and Qu to
            // 0, so the formatting properties still get string values after a reset.
            this.IdArticle = Guid.Empty;
            this.RefArticle = string.Empty;
            this.NumSerieRequis = false;
            this.NumLotRequis = false;
            this.GererDLC = false;
            this.Libelle = string.Empty;
            this.CodeVentil1 = string.Empty;
            this.CodeVentil2 = string.Empty;
            this.CodeVentil3 = string.Empty;
            this.NumSerie = string.Empty;
            this.NumLot = string.Empty;
            this.CodeStock = string.Empty;
            this.CodeCasier = string.Empty;
            this.StockCasierTo = null;
            this.Qu = 0;
        } 
        #endregion Internal methods
    }
}
