using System.Collections.Generic;
using System.Threading.Tasks;
using SOLRELIO.GalreVik.Mobile.Common.Models;

namespace SOLRELIO.GalreVik.Mobile.Common.ViewModels
{
    /// <summary>
    /// Fournit des mécanismes pour récupération des données pour l'affichage dans une liste
    /// </summary>
    public interface IBrowseArticlesBehavior
    {
        #region Propriétés

        /// <summary>
        /// Obtient une valeur indiquant si l’affichage d’éléments dans une liste est totalement terminé
        /// </summary>
        bool IsComplete { get; }

        #endregion Propriétés

        #region Méthodes

        /// <summary>
        /// Recherche un groupe d’enregistrements (par exemple, articles) à inclure dans la liste
        /// </summary>
        /// <param name="search">Critère de recherche</param>
        /// <returns>Liste contenant un groupe d’enregistrements</returns>
        Task<IList<ArticleListItem>> GetList(string search);

        /// <summary>
        /// Recherche des enregistrements (par exemple, articles) supplémentaires en vue de les afficher dans une liste
        /// </summary>
        /// <param name="actualListCount">Nombre actuel d'élément de la liste</param>
        /// <returns>Autres enregistrements</returns>
        Task<IList<ArticleListItem>> GetMore(int actualListCount);

        #endregion Méthodes
    }
}
