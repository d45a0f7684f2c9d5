using BradeRio;

namespace DrataRa.ViewModels.SpirometryExams.Results.Elements.Parameters;

/// <summary>
/// Parameter pal BcAgentSelectionWindowViewModel
/// </summary>
/// <param name="BcAgent">Fármaco bronxodilatador seleccionado</param>
/// <param name="AlreadyDosageMeasureUnitId">Unidad de medida de la dosis ya seleccionada en Dosage y BOLUS del mismo agente, null si no ha usado nunca el agente</param>
/// <param name="AlreadyConcentrationMeasureUnitId">Unidad de medida de la concentración ya seleccionada en Dosage y BOLUS del mismo agente, null si no ha usado nunca el agente</param>
internal record SelectedBcAgentParam(BcAgent BcAgent, int? AlreadyDosageMeasureUnitId, int? AlreadyConcentrationMeasureUnitId);
