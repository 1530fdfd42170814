/*
 * Declares the AutoMapper conversions between service models, LocalStore and the view models.
 * Ventilation and SerialLot map in both directions, so selections held in LocalStore can be copied
 * back into those types. ArticleInfo maps into three view models, and each gets an image URL from
 * ProxyBase and a combined reference string from FormatHelper. LocalStore and
 * ChangeArticleStockViewModel both map into ArtIdRefVentilLotStock.
 */
using AutoMapper;
using SOLRELIO.GalreVik.Mobile.Common.AppHelpers;
using SOLRELIO.GalreVik.Mobile.Common.Models;
using GarmeLio.Models;
using GarmeLio.ViewModels;

namespace GarmeLio.Profiles
{
    public class MostProfile : Profile
    {
        public MostProfile()
        {
            CreateMap<ArticleInfo, LocalStore>();
            CreateMap<IArtIdRefVentilLot, LocalStore>();
            CreateMap<Ventilation, LocalStore>();
            // ReverseMap also registers LocalStore to Ventilation, so the ventilation codes held
            // in the store can be written back out.
            CreateMap<Ventilation, LocalStore>()
                .ReverseMap();
            CreateMap<SerialLot, LocalStore>();
            // ReverseMap also registers LocalStore to SerialLot, so the serial and lot held in the
            // store can be turned back into a SerialLot.
            CreateMap<SerialLot, LocalStore>()
                .ReverseMap();

            // ImageArticle is not copied from a source member: it is built by
            // ProxyBase.Instance.ImageUrl from the article and the name "article.png". References
            // joins RefArticle, RefArtFou and RefArtFab through FormatHelper.References.
            CreateMap<ArticleInfo, ArticleViewModel>()
                .ForMember(dst => dst.ImageArticle, opt => opt.MapFrom(src => SOLRELIO.GalreVik.Mobile.Common.ProxyBase.Instance.ImageUrl(src, "article.png")))
                .ForMember(dst => dst.References, opt => opt.MapFrom(src => FormatHelper.References(src.RefArticle,
                    src.RefArtFou, src.RefArtFab)));
            CreateMap<ArticleInfo, ConfirmationViewModel>()
                .ForMember(dst => dst.ImageArticle, opt => opt.MapFrom(src => SOLRELIO.GalreVik.Mobile.Common.ProxyBase.Instance.ImageUrl(src, "article.png")))
                .ForMember(dst => dst.References, opt => opt.MapFrom(src => FormatHelper.References(src.RefArticle,
                    src.RefArtFou, src.RefArtFab)));
            // No members are configured, so only members whose names match are copied from the
            // store into the confirmation view model.
            CreateMap<LocalStore, ConfirmationViewModel>();

            CreateMap<ArticleInfo, ChangeArticleStockViewModel>()
                .ForMember(dst => dst.ImageArticle, opt => opt.MapFrom(src => SOLRELIO.GalreVik.Mobile.Common.ProxyBase.Instance.ImageUrl(src, "article.png")))
                .ForMember(dst => dst.References, opt => opt.MapFrom(src => FormatHelper.References(src.RefArticle,
                    src.RefArtFou, src.RefArtFab)));
            CreateMap<LocalStore, ChangeArticleStockViewModel>();

            // Store values and edited change-stock values both end up in the same
            // ArtIdRefVentilLotStock shape.
            CreateMap<LocalStore, ArtIdRefVentilLotStock>();
            CreateMap<ChangeArticleStockViewModel, ArtIdRefVentilLotStock>();
        }
    }
}
