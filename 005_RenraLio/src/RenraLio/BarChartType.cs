namespace RenraLio
{
  /// <summary>
  /// Enum che definisce i tipi di curve che possono essere costruite per i Grafici a Barre
  /// </summary>
  public enum BarChartType
  {
    ///<summary>
    ///Grafico a barre per la saturazione
    /// </summary>  
    OXY_SPO2,
    ///<summary>
    /// Grafico a barre per la frequenza cardiaca
    /// </summary>
    OXY_BPM
  }
}
