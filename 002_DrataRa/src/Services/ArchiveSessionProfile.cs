/*
 * Registers an AutoMapper map from Session to ArchiveSession that explicitly carries over the
 * Trials and Patient members.
 */
using AutoMapper;
using BradeRio;
using DrataRa.Models.Device;

namespace DrataRa.Services;

public class ArchiveSessionProfile : Profile
{
    public ArchiveSessionProfile()
    {
        CreateMap<Session, ArchiveSession>().ForMember(
                vm => vm.Trials,
                s => s.MapFrom(m => m.Trials)).ForMember(
                vm => vm.Patient,
                s => s.MapFrom(m => m.Patient));
    }
}
