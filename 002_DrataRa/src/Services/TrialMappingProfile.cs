/*
 * Configures AutoMapper maps between trial objects and the column view model that displays them,
 * in both directions. Spirometry trials reuse the base trial map and then adjust flags and
 * parameters after mapping.
 */
using AutoMapper;
using BradeRio;
using DrataRa.ViewModels;

namespace DrataRa.Services
{
    public class TrialMappingProfile : Profile
    {
        public TrialMappingProfile ()
        {
            CreateMap<Trial, TrialColumnViewModel> ()
                .ForMember (vm => vm.Parameters,
                    s => s.MapFrom (m => ParameterUtility.FilterParameters (m.Parameters)))
                .AfterMap ((src, dest) =>
                {
                    // Runs after the members are mapped, so the filtered parameters already exist
                    // and each one is stamped with the owning trial's Id.
                    dest.Parameters.ForEach(p => p.TrialId = src.Id);
                });

            // IncludeBase applies the Trial map first, so its filtering and TrialId stamping also
            // happen here. A trial without a device maps to AtsStandard.Unknown, and the selection
            // and empty-star flags are then cleared.
            CreateMap<TrialSpiro, TrialColumnViewModel> ()
                .IncludeBase<Trial, TrialColumnViewModel> ()
                .ForMember (d => d.IsBronchoChall, s => s.MapFrom (x =>
                    x.PrePostTrial == PrePostTrialCode.Post ? true : false))
                .ForMember (d => d.IsPost, s => s.MapFrom (x =>
                    x.PrePostTrial == PrePostTrialCode.Pre ? true : false))
                .ForMember (d => d.AcceptabilityTooltip, s => s.MapFrom (x => x.AcceptabilityTooltip))
                .ForMember (d => d.DeviceAtsStandard, s => s.MapFrom (trial => trial.Device != null
                    ? trial.Device.AtsStandardSupported : AtsStandard.Unknown))
                .AfterMap ((src, dest) => dest.SetAcceptabilityVisibility ())
                .AfterMap ((src, dest) => dest.IsEmptyStarVisible = false)
                .AfterMap ((src, dest) => dest.IsSelected = false)
                .AfterMap ((src, dest) =>
                    {
                        dest.Parameters.ForEach(p => p.Disabled = src.Disabled);
                    });

            CreateMap<TrialColumnViewModel, TrialSpiro>()
                .IncludeBase<TrialColumnViewModel, Trial> ();

            // Parameters are ignored, so mapping a view model back never replaces the trial's
            // parameter list.
            CreateMap<TrialColumnViewModel, Trial>()
                .ForMember (trial => trial.Parameters, vm => vm.Ignore());
        }
    }
}
