using BradeRio;

namespace DrataRa.ViewModels.SpirometryExams.Results.Elements.Parameters;

/// <summary>
/// Parámetro para ejecutar la aceptación de la selección de un agente bronxodilatado desde BcAgentDosageWindowViewModel
/// </summary>
/// <param name="BcAgent">Fármaco bronxodilatador seleccionado</param>
/// <param name="BcAgentDosage">Dosis de fármaco seleccionada</param>
/// <param name="DosageMeasureUnit">Unidad de medida ya seleccionada en Dosage y BOLUS del mismo agente, o Elements[0] si no se ha usado nunca el agente</param>
/// <param name="BcAgentConcentration">Concentración de fármaco seleccionado</param>
/// <param name="ConcentrationMeasureUnit">Unidad de medida ya seleccionada en Dosage y BOLUS del mismo agente, o Elements[0] si no se ha usado nunca el agente</param>
public record SelectedDosageParam(BcAgent BcAgent, float BcAgentDosage, MeasureUnit DosageMeasureUnit, float BcAgentConcentration, MeasureUnit ConcentrationMeasureUnit);
