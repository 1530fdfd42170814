/*
 * Declares the AutoMapper maps of the shared library: service DTOs become list items and
 * stock-casier models, and article info or the article-creation view model become the shapes a
 * screen or a request needs. Two maps depend on outside state when they run: the article list map
 * needs a "QuFormat" string in the mapping context's Items, and the view map reads
 * ProxyBase.Instance.
 */
using AutoMapper;
using SOLRELIO.GalreVik.Mobile.Common.AppHelpers;
using SOLRELIO.GalreVik.Mobile.Common.Dtos;
using SOLRELIO.GalreVik.Mobile.Common.Models;
using SOLRELIO.GalreVik.Mobile.Common.ViewModels;

namespace SOLRELIO.GalreVik.Mobile.Common.Profiles
{
    /// <summary>
    /// Correspondances AutoMapper de la librairie commune (Dtos vers modèles, modèles vers vues)
    /// </summary>
    public class CommonProfile : Profile
    {
        public CommonProfile()
        {
            // Quantité de la liste des articles, au format des quantités du dossier (passé par ProxyBase.GetArticlesAsync)
            CreateMap<ArticleListItemDto, ArticleListItem>()
                .ForMember(dst => dst.ExtraInfo, opt => opt.MapFrom((src, dst, member, context) => src.QuCas.ToString((string)context.Items["QuFormat"])));
            CreateMap<CasierListItemDto, CasierListItem>();
            CreateMap<CasierDto, StockCasier>();
            // Interface-to-interface map, so callers can copy the stock-casier members of one
            // object onto another.
            CreateMap<IStockCasier, IStockCasier>();

            CreateMap<ArticleInfo, AssociateCodeBarViewModel>()
                .ForMember(dst => dst.ImageArticle, opt => opt.MapFrom(src => ProxyBase.Instance.ImageUrl(src, "article.png")))
                .ForMember(dst => dst.References, opt => opt.MapFrom(src => FormatHelper.References(src.RefArticle,
                    src.RefArtFou, src.RefArtFab)));

            // The explicit null test turns a missing group into a null IdGroupeVentil.
            CreateMap<CreateArticleViewModel, ArticleCreateShort>()
                .ForMember(dst => dst.IdGroupeVentil, opt => opt.MapFrom(src => src.SelectedGroupeVentil == null ? (Guid?)null : src.SelectedGroupeVentil.Id))
                .ForMember(dst => dst.CodeVentil1, opt => opt.MapFrom(src => src.SelectedElemVentil1.Code))
                .ForMember(dst => dst.CodeVentil2, opt => opt.MapFrom(src => src.SelectedElemVentil2.Code))
                .ForMember(dst => dst.CodeVentil3, opt => opt.MapFrom(src => src.SelectedElemVentil3.Code));
        }
    }
}
