using System;

namespace SOLRELIO.GalreVik.Mobile.Common.Models
{
    /// <summary>
    /// Clé de l'article
    /// </summary>
    public interface IArticleKey : IRefArticle
    {
        /// <summary>
        /// Article
        /// </summary>
        Guid IdArticle { get; }
    }

    /// <summary>
    /// Clé de l'article comprenant des attributs booléens
    /// </summary>
    public interface IArticleKeyAttrib : IArticleKey, IRefArticle
    {
        /// <summary>
        /// Flag indiquant la gestion des ventilations
        /// </summary>
        bool IsVentil { get; }

        /// <summary>
        /// Flag indiquant le suivi des numéros de série
        /// </summary>
        bool NumSerieRequis { get; }

        /// <summary>
        /// Flag indiquant le suivi des numéros de lot
        /// </summary>
        bool NumLotRequis { get; }

        /// <summary>
        /// Flag indiquant le suivi des DLC
        /// </summary>
        bool GererDLC { get; }
    }
}
