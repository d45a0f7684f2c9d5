using System;
using System.Collections.Generic;
using System.Linq;
using BradeRio;

namespace BelvaDex
{
    public class SleepHr
    {
        #region GLOBAL VARS
		long ind = 0;            // primary points array index
		long baseline = 0;       // start value of increment
		long dstINDEX = 0;       // destination value for cross checking DeltaIndexInterval distance
		private long ID_HR_Variation { get; set; }       // variation ID
		public double PAR_AVG_HRV_LEN { get; set; }
		public double PAR_MAX_HRV_LEN { get; set; }
		public int PAR_NUM_HRV { get; set; }
		public double PAR_HRV_INDEX { get; set; }
		public double PAR_AVG_HRV { get; set; }
		public byte PAR_MIN_HRV { get; set; }
		public byte PAR_MAX_HRV { get; set; }
        private int TR_HR_min { get; set; }  //min hr window for listed hr variation;
		private int TR_HR_max { get; set; }  //max hr window for listed hr variation;
		int CurrHRVarpos = 0;
		int CurrMAXpos;
		int CurrMIN1pos;
		int CurrMIN2pos;
		int CurrFI_1;
		int CurrFI_2;
		private int HR_Total { get; set; }   //general hr
		private byte FI_rate { get; set; }        //minimal change for determing start of inversion
		private byte HR_rate { get; set; }    //minimal hr rise
		private byte TR_FI { get; set; }       //inversion search window
		private byte TR_MIN1 { get; set; }     //min walk window
		private byte TR_MIN2 { get; set; }     //second min walk window
		private int TR_MAX { get; set; }     //max walk window
		private int HR_RESEARCH_TIMEOUT { get; set; }      //research timeout, seconds
		private int HR_TimeStep { get; set; }
		private int DeltaIndexInterval { get; set; }       // distance after current point
		private int HR_ValidPoints { get; set; }   //number of points with hr > 0
		int MAX_StopWOffset;
		byte MAX2_StartWOffset;
		byte MIN1_StopWOffset;
		int MIN2_StopWOffset;
		
		
		int Offset_ID_b1;
		int Offset_ID_b2;
		int Offset_HRlen_b1;
		int Offset_MIN1val_b1;
		int Offset_HRVarval_b1;
		int Offset_MAXval_b1;
		int Offset_FI1val_b1;
		int Offset_MIN2val_b1;
		int Offset_MIN1pos_b1;
		int Offset_MIN1pos_b2;
		int Offset_HRVarpos_b1;
		int Offset_HRVarpos_b2;
		int Offset_MAXpos_b1;
		int Offset_MAXpos_b2;
		int Offset_FI1pos_b1;
		int Offset_FI1pos_b2;
		int Offset_MIN2pos_b1;
		int Offset_MIN2pos_b2;
		int Offset_Riseval_b1;
		int Record_Offset;
		byte[] Arr_HR_VAR = null;  //hr variation
		long CurrRise = 0;
		byte HR_Var_StartWOffset;
		byte HR_Var_StopWOffset;
		long CurrResearchTimeoutIndex;

    	#endregion
		
		// ********************
    	// Creator
    	public SleepHr()
        {
           
           if (HR_RESEARCH_TIMEOUT == 0)
               HR_RESEARCH_TIMEOUT = 150;
           if (FI_rate == 0)
               FI_rate = 8;
           if (HR_rate == 0)
               HR_rate = 10;
           if (TR_FI == 0)
               TR_FI = 12;
           if (TR_MIN1 == 0)
               TR_MIN1 = 12;
           if (TR_MIN2 == 0)
               TR_MIN2 = 12;
           if (TR_HR_max == 0)
               TR_HR_max = 40;
           if (TR_HR_min == 0)
               TR_HR_min = 8;
           if (TR_MAX == 0)
               TR_MAX = 32;
           if (DeltaIndexInterval == 0)
               DeltaIndexInterval = 12;
		   CurrHRVarpos = 0;

        }
		
		// ********************
    	/// <summary>
    	/// Heart rate variation analysis
    	/// </summary>
    	/// <param name="oximetryTrial"></param>
    	/// <returns></returns>
    	public TrialOxi SleepHrAnalisys (TrialOxi oximetryTrial)
        {
			var hrPoints = new short[oximetryTrial.CurvePoints.Count];
        	var ArtefactsPoints = new byte[hrPoints.Length];
        	var PositionsPoints = new byte[hrPoints.Length];
            var TimeStep = oximetryTrial.TimeStep_sec;
        	byte[] arrSHR = new byte[hrPoints.Length];
            
            var counter = 0;
            MarkArtifactsPoints(oximetryTrial);
        	foreach (var point in oximetryTrial.CurvePoints.Cast<CurvePointOxi>())
            {
            	hrPoints[counter] = point.HeartRate;
            	ArtefactsPoints[counter] = point.ArtefactPoint;
                counter++;
            }
        	
            int iRes = VariationHRAnalysis(hrPoints,ArtefactsPoints,TimeStep, ref arrSHR);
			var oximetryAnalisysTrial = new TrialOxi();
			if (iRes >= 0)
			{
                oximetryAnalisysTrial.AddParameter(new ParameterOxi(ParameterCode.OXI_SLEEP_HR_VAR_NUM, (double)PAR_NUM_HRV));
                oximetryAnalisysTrial.AddParameter(new ParameterOxi(ParameterCode.OXI_SLEEP_HR_INDEX, PAR_HRV_INDEX));
			}
			else
			{
                oximetryAnalisysTrial.AddParameter(new ParameterOxi(ParameterCode.OXI_SLEEP_HR_VAR_NUM, 0.0));
                oximetryAnalisysTrial.AddParameter(new ParameterOxi(ParameterCode.OXI_SLEEP_HR_INDEX, 0.0));			
			}
            return oximetryAnalisysTrial;
        }
		
		void MarkArtifactsPoints(TrialOxi oximetryTrial)
		{
			var artifacts = oximetryTrial.Artifacts;
			if (artifacts == null) return;
			foreach (var artifact in artifacts)
			{
				var points = oximetryTrial.CurvePoints
					.Cast<CurvePointOxi>()
					.Where(p =>
						p.TimeStamp >= artifact.StartTime &&
						p.TimeStamp <= artifact.EndTime)
					.ToList();
				foreach (var point in points)
					point.ArtefactPoint = 1;
			}
		}

		/// <summary>
        /// Sleep HR variation algo
        /// </summary>
        /// <param name="HRPointsBuffer"></param>
        /// <param name="ArtefactsBuffer"></param>
        /// <param name="PositionsBuffer"></param>
        /// <param name="HR_TimeStep"></param>
        /// <param name="VariationBuffer"></param>
        /// <returns></returns>
        public int VariationHRAnalysis(short[] HRPointsBuffer, byte[] ArtefactsBuffer, byte[] PositionsBuffer,
                                          byte HR_TimeStep, ref byte[] VariationBuffer)
        {
			int Currvarpos = -1;
			int hrRise=0;
            int pFI_1pos=0;
			int pFI_2pos=0;
			int	PrevMin2pos=0;
			int count = 0;
			initParameters();
			int HR_MAX=0;
			int pFI2pos=0;
            int searchEnd=0;
			double sn_TR_HR_min = (TR_HR_min)/HR_TimeStep;
			double sn_TR_HR_max = (TR_HR_max)/HR_TimeStep;  
            sn_TR_HR_min = Math.Truncate(sn_TR_HR_min);
			double tr_hr_max = Math.Truncate(sn_TR_HR_max);
			byte bTR_HR_min = Convert.ToByte(sn_TR_HR_min);
			byte bTR_HR_max = Convert.ToByte(tr_hr_max);
			int pEndTime = 0;
            List<byte> variationRecords = new List<byte>();
            byte[] buffer = new byte[2];
			bool blnNotFound;
			
			//Добавляем в массив первые 2 байта, чтобы зачем добавлять в конец отдельными командами		
			variationRecords.AddRange(buffer);   

			double Timeout=0;
			for (int i=0; i<HRPointsBuffer.Length; i++)
			{
				if (HRPointsBuffer[i]>0 && ArtefactsBuffer[i]==0)  // ищем начало интересующей последовательности
				{
					int currHRPoint = HRPointsBuffer[i];
					if (i+bTR_HR_max>HRPointsBuffer.Length-1)
					{ // If we cant find the end point break;
						break;
					}
					int iCurrSZero =SearchZero(HRPointsBuffer,i+1,i+bTR_HR_min-1);  // временный перескок. Если ноль, переходим к искомой точке.
					if (iCurrSZero>-1)
                    {
					    i = iCurrSZero;
                        continue;	
                    }
					
					// поиск точки HR_index_begin - i_min- точки начала резкого пульса.		
					for (int j=i+bTR_HR_min; j<=i+bTR_HR_max; j++)
					{
						if (HRPointsBuffer[j]==0 || ArtefactsBuffer[j]==1)
						{   		// no data
							break;
						}
						hrRise = HRPointsBuffer[j]-currHRPoint;
						if (hrRise<HR_rate)
							continue;
		
						CurrHRVarpos = j;   			// Начало -inkrement	
						CurrRise = hrRise;    
						blnNotFound=false;
						count = Get_HRVarMIN1(HRPointsBuffer, CurrHRVarpos, PrevMin2pos, ref blnNotFound, HR_TimeStep);
						if (count<0)
						{   // No data yet. break;
							break;
						}
						if (count==0)
						{   // no data and current point is zero-index
							if (blnNotFound)
							{ // No Point found						
								break;
							}
						}
			
						pFI_1pos=count;   // MIN1 position

						Timeout = HR_RESEARCH_TIMEOUT / HR_TimeStep;  //начинаем отсчет от найденной точки MIN1
						Timeout = Math.Truncate(Timeout);
						pEndTime = pFI_1pos + System.Convert.ToInt16(Timeout);		
						if (pEndTime >= HRPointsBuffer.Length)
						{
							pEndTime = HRPointsBuffer.Length-1;
						}
						
						//HR_MAX
						pFI2pos = Get_FlowInversion(-1,HRPointsBuffer,CurrHRVarpos, pEndTime, HR_TimeStep);
						if (pFI2pos<0)
						{ // No data yet. break;
							i = Math.Abs(pFI2pos);
							break;
						}
						if (pFI2pos==0)
						{ // No data and current point is zero-index. Break cur iter
							break;
						}
						
						//MAX2
						searchEnd = pEndTime;										
                        HR_MAX = Get_HRVarMAX(HRPointsBuffer, CurrHRVarpos, pFI2pos, pEndTime, HR_TimeStep);
						if (HR_MAX<0)
						{ // No data yet. break;
							i = Math.Abs(HR_MAX);
							break;
						}
															
						//FI2
						pFI_2pos = Get_FlowInversion(1,HRPointsBuffer,pFI2pos, pEndTime, HR_TimeStep);

						//MIN2
						searchEnd = pEndTime;
						PrevMin2pos = Get_HRVarMIN2(HRPointsBuffer, pFI2pos, pFI_2pos, searchEnd, HR_TimeStep);
						if (PrevMin2pos<0)
						{ // No data yet. break;
							i = Math.Abs(PrevMin2pos);
							break;
						}																														
						
						// add parameters to buff - EC/inst hr var line
						Currvarpos++;
						if (VariationBuffer==null)
                            System.Array.Resize(ref VariationBuffer, HRPointsBuffer.Length);
                        byte[] variationRecord = new byte[]{Convert.ToByte(Currvarpos>>8),           // (0,1) Variation data index								    				
                                          						    Convert.ToByte(Currvarpos&255),	 // Variation data index
								                                    Convert.ToByte((PrevMin2pos-pFI_1pos)*HR_TimeStep),
                                          						    (byte)HRPointsBuffer[pFI_1pos],
								                                    (byte)HRPointsBuffer[CurrHRVarpos],                                           
                                          						    (byte)HRPointsBuffer[HR_MAX],
								                                    (byte)HRPointsBuffer[pFI2pos],
								                                    (byte)HRPointsBuffer[PrevMin2pos],
                                          						    Convert.ToByte((pFI_1pos>>8)&255),
                                          						    Convert.ToByte(pFI_1pos&255),
                                          						    Convert.ToByte((CurrHRVarpos>>8)&255),
                                          						    Convert.ToByte(CurrHRVarpos&255),
                                          						    Convert.ToByte((HR_MAX>>8)&255),
                                          						    Convert.ToByte(HR_MAX&255),
                                          						    Convert.ToByte((pFI2pos>>8)&255),
                                          						    Convert.ToByte(pFI2pos&255),
                                          						    Convert.ToByte((PrevMin2pos>>8)&255),
                                          						    Convert.ToByte(PrevMin2pos&255),   //Last min
								                                    Convert.ToByte(CurrRise)
			                                                       };
                        variationRecords.AddRange(variationRecord);
						i = PrevMin2pos-1;
						break;
					}//end for j
				}//end if HR[i]
			}//end for i
			if (Currvarpos==-1)
            {    // НЕ СТАЛО ВАРИАЦИЙ 
                 return -1;
            }
						
			// Write variation count	
			variationRecords[0]=Convert.ToByte((Currvarpos+1)>>8);
			variationRecords[1]=Convert.ToByte((Currvarpos+1)&255);
			HR_ValidPoints = GetValidPoints(HRPointsBuffer);
            CalculateVarParameters(variationRecords, HR_TimeStep, 0);		
		    return 0;
        }
		
		/// <summary>
        /// Sleep HR variation algo without positions
        /// </summary>
        /// <param name="OxiPointsBuffer"></param>
        /// <param name="ArtefactsBuffer"></param>
        /// <param name="SpO2_TimeStep"></param>
        /// <param name="VariationBuffer"></param>
        /// <returns></returns>
        public int VariationHRAnalysis(short[] OxiPointsBuffer, byte[] ArtefactsBuffer,
                                          byte SpO2_TimeStep, ref byte[] VariationBuffer)
        {
			byte[] PositionsBuffer=null;
			return VariationHRAnalysis(OxiPointsBuffer, ArtefactsBuffer, PositionsBuffer, SpO2_TimeStep, ref VariationBuffer);
        }
		
		private void initParameters()
		{
			PAR_NUM_HRV = 0;
			PAR_AVG_HRV_LEN = 0;
			PAR_MAX_HRV_LEN = 0;
			PAR_HRV_INDEX = 0;
            PAR_MIN_HRV = 0;
			PAR_AVG_HRV = 0;
			PAR_MAX_HRV = 0;
		}
    	
    	/// <summary>
        /// Searches zero value inside Buffer[start;end] interval
        /// </summary>
        /// <param name="MainBuffer"></param>
        /// <param name="pStartIndex"></param>
        /// <param name="pEndIndex"></param>
        /// <returns></returns>
        private int SearchZero(short[] MainBuffer, int pStartIndex, int pEndIndex)
        {
            int rindex = -1;
						
            for (int i = pStartIndex; i <= pEndIndex; i++)
            {
                if (MainBuffer[i] == 0)
                {
                    rindex = i;
                    break;
                }
            }
            return rindex;
        }
		
		/// <summary>
        /// Searches byte value inside Buffer[start;end] interval by artefact
        /// </summary>
        /// <param name="MainBuffer"></param>
        /// <param name="pStartIndex"></param>
        /// <param name="pEndIndex"></param>
        /// <returns></returns>
        private int SearchArtefact(byte[] MainBuffer, int pStartIndex, int pEndIndex)
        {
            int rindex = -1;
						
            for (int i = pStartIndex; i <= pEndIndex; i++)
            {
                if (MainBuffer[i] == 1)
                {
                    rindex = i;
                    break;
                }
            }
            return rindex;
        }


        private int Get_HRVarMIN1(short[] pBuffer, int pMDindex, int prevMin2pos, ref bool bNotFound, byte HR_TimeStep)
        {
			int HR_MIN = pBuffer[pMDindex]; 
			byte sDelta = Convert.ToByte(Math.Truncate(Convert.ToDouble(TR_MIN1/HR_TimeStep)));
			int searchStart = pMDindex -sDelta;
			int pindex = -1;
			if (searchStart<prevMin2pos)
                searchStart = prevMin2pos;
			if (searchStart<0)
				searchStart=0;
			for (int i=pMDindex; i>=searchStart; i--)
            {
            	if (pBuffer[i] > 0 && pBuffer[i] < HR_MIN)
                {
                	HR_MIN = pBuffer[i];
                    pindex = i;
                }
            }
			
			if (HR_MIN == 0)
				bNotFound = true;
			else
				bNotFound = false;

            return pindex;
        }
		
		/// <summary>
        /// Finds the point where the heart rate drops (-1) or rises (1) by at least FI_rate within the TR_FI window
        /// </summary>
        /// <param name="pInversionType"></param>
        /// <param name="pBuffer"></param>
        /// <param name="pStartIndex"></param>
        /// <param name="pCurrResearchTimeoutIndex"></param>
        /// <param name="HR_TimeStep"></param>
        /// <returns></returns>
        private int Get_FlowInversion(int pInversionType, short[] pBuffer, int pStartIndex, 
										int pCurrResearchTimeoutIndex, byte HR_TimeStep)
        {
			int lastPossiblePos = pCurrResearchTimeoutIndex;
			int windowPoints=0;
			int inversionPos = pStartIndex;
			long startValue=0;
			long difference=0;
			int curr_index=0;
            windowPoints =Convert.ToInt16( Math.Truncate( Convert.ToDouble(TR_FI/HR_TimeStep)) );

            for (int i = pStartIndex; i <= lastPossiblePos; i++)
            {  
               if (inversionPos>pStartIndex)  // Если мы уже нашли экстремум - выходим
                  break;               // Потому что смотреть за ним не имеет смысла
               startValue = pBuffer[i];	
               if (startValue == 0)     // Если точка в буфере отсутствует  - то следует вернуть
                 return -i;           // индекс этой точки со знаком минус,
									    // чтобы поиск было с этой точки продолжить         
               if ((i+windowPoints)>lastPossiblePos)    // если в оставшемся массиве не хватает пространства для поиска,
                 return 0; 	           // отбрасываем  попытку.

               curr_index = i;
               while (curr_index<=i+windowPoints)
               { // Устанавливаем каретку на первый шаг и проверяем, не надо ли двинуться дальше
                 if (pBuffer[curr_index] == 0)   // Если в пределах первого шага есть 
                    return -curr_index;                       // нулевая точка - абортим попытку
            	 if (pInversionType!=-1)
                 { // ищем рост на расстоянии первого шага справа
                    if (pInversionType==1)
                    {
			            difference = pBuffer[curr_index] - startValue;
                        if (difference >= FI_rate)           // рост не меньше FI_rate
						    return curr_index;
                    }
                 } 
				 else 
				 {
					// ищем снижение на расстоянии первого шага справа
			     	difference = startValue - pBuffer[curr_index];
                    if (difference >= FI_rate)           // снижение не меньше FI_rate
						return curr_index;
				 }   
                 curr_index++;
               } // while
            } //for
            return inversionPos;
        }
		
		/// <summary>
        /// Finds the position of the heart rate maximum
       /// </summary>
        private int Get_HRVarMAX(short[] pBuffer, int pMDindex, int pStartIndex, int pCurrResearchTimeoutIndex, byte HR_TimeStep)
        {
            int i;
			int HR_MAX = 0;
            MAX_StopWOffset = TR_MAX/HR_TimeStep;
            if (pStartIndex < (pMDindex + MAX_StopWOffset))
               MAX_StopWOffset = pStartIndex - pMDindex-1;

            if ((pMDindex + MAX_StopWOffset) > pCurrResearchTimeoutIndex)
               return 0;                              // если идентификатор позиции больше, чем
                                                      // определенный CurrentResearch, то отбрасываем
                                                      // измерение, просто не возвращая значения

			int maxPos = pMDindex;

            for (i = pMDindex; i <= (pMDindex + MAX_StopWOffset); i++)
            {
               if (pBuffer[i] == 0)      		// Если в промежутке от начала до конца зоны поиска
                  return -i;             		// нашли нулевое значение, то возвращаем номер найденного значения со знаком минус
               if (pBuffer[i] > HR_MAX)      // Если текущая точка больше той, что запомнена, как бо'льшая,
               {                          		// что была до сих пор, заменяем значение максимума и индекс.
                  HR_MAX = pBuffer[i];
                  maxPos = i;              	// Это позиция ЭКСТРЕМУМА 
               }
            }
            return maxPos;                 	// вернем позицию
        }
		
		/// <summary>
        /// Finds the position of the heart rate minimum after the maximum
       /// </summary>
        private int Get_HRVarMIN2(short[] pBuffer, int pFI_1pos, int pFI_2pos, int pCurrResearchTimeoutIndex, byte HR_TimeStep)
        {
			short HR_Min;
            int minPos = 0;
			
			minPos = pFI_1pos;
			HR_Min = pBuffer[pFI_1pos];
            MIN2_StopWOffset = TR_MIN2/HR_TimeStep;
			if (pFI_2pos>0 && pFI_2pos < pFI_1pos+MIN2_StopWOffset)
            {
                MIN2_StopWOffset = pFI_2pos-pFI_1pos-1;
            }
            if (pFI_1pos+MIN2_StopWOffset > pCurrResearchTimeoutIndex)
                MIN2_StopWOffset = pCurrResearchTimeoutIndex-pFI_1pos;
			for (int i=pFI_1pos; i<=pFI_1pos+MIN2_StopWOffset; i++)
            {
                if (i>pBuffer.Length-1)
                {
                    HR_Min = pBuffer[pBuffer.Length-1];
					minPos = pBuffer.Length-1;
					break;
                }
                var currPoint = pBuffer[i];
            	if (currPoint==0)
            	{
		            break;
           		}
        	    if (currPoint < HR_Min)
        	    {
					HR_Min = currPoint;
					minPos = i;
				}
        	}
		return minPos;
        }


        //преобразулет int во 2-3-байтный массив
        private byte GetSingleByteVal(int pVal, byte pTotBytes, byte pByteRet)
        {
            byte MSByte;
			byte MBByte;
			byte LSByte;

            switch (pTotBytes)
            {

                case 2:
                    MSByte = Convert.ToByte(pVal / (256));
                    LSByte = Convert.ToByte((pVal) % 256);
                    switch (pByteRet)
                    {
                        case 1: return MSByte;
                        default: return LSByte;
                    }

                case 3:
                    byte HSByte = Convert.ToByte(pVal / (65536));
                    MSByte = Convert.ToByte(((pVal) % 65536) / 256);
                    LSByte = Convert.ToByte(((pVal) % 65536) % 256);
                    MBByte = Convert.ToByte((pVal - HSByte * 65536 - LSByte) / 256);
                    switch (pByteRet)
                    {
                        case 1: return HSByte;
                        case 2: return MBByte;
                        case 3: return LSByte;
                    }
                    break;
            }
            return 0;
        }
		
		//количество точек для подсчета индексов
		private int GetValidPoints(short[] pPointsArray)
        {
            int counter = 0;
            for (int i = pPointsArray.GetLowerBound(0); i <= pPointsArray.Length - 1; i++)
            {
                if (pPointsArray[i] > 0 )
				{
                   counter++;       
                }
            }
            return counter;
        }
       
	   /// <summary>
        /// Calculates the variation count and the variation index per hour
        /// </summary>
        /// <param name="pMainArr"></param>
        /// <param name="HR_TimeStep"></param>
        /// <param name="TotalSupinePoints"></param>
        private void CalculateVarParameters(List<byte> pMainArr, byte HR_TimeStep, int TotalSupinePoints)
        {
			double ExtremeLength = 0;
			double MaxExtreme = 0;
			PAR_NUM_HRV = (pMainArr[0] * 256) + pMainArr[1];

			PAR_AVG_HRV_LEN = ExtremeLength/PAR_NUM_HRV;
			PAR_AVG_HRV_LEN = PAR_AVG_HRV_LEN*10;
			PAR_AVG_HRV_LEN = Math.Truncate(PAR_AVG_HRV_LEN);
			PAR_AVG_HRV_LEN = PAR_AVG_HRV_LEN/10;
			
			PAR_MAX_HRV_LEN = MaxExtreme;
			   
			PAR_HRV_INDEX = HR_ValidPoints*HR_TimeStep;   
			PAR_HRV_INDEX = PAR_HRV_INDEX/3600;
			PAR_HRV_INDEX = PAR_NUM_HRV/PAR_HRV_INDEX;
			
			PAR_HRV_INDEX = PAR_HRV_INDEX*100;
			PAR_HRV_INDEX = Math.Truncate(PAR_HRV_INDEX);
			PAR_HRV_INDEX = PAR_HRV_INDEX/100;
		    PAR_HRV_INDEX = Math.Round(PAR_HRV_INDEX, 1);
        }
	}
}
