using System.Diagnostics;
namespace ZendeRio
{
internal class ZendeRioDeviceFamily
    {
        protected static byte[] emptyPacket = new byte[18];

        public virtual BLEDeviceStatus getDeviceStatus(int status)
        {
            return new BLEDeviceStatus();
        }

        public virtual void SendCod_ON(ref byte[] outputBuffer)
        {
            //nothing for this type of turbine
        }
        public virtual void SendCod_ESC(ref byte[] outputBuffer)
        {
            //nothing for this type of turbine
        }

        public virtual void SendGetRfidData(ref byte[] outputBuffer)
        {
            //nothing for this type of turbine
        }

        public virtual void SendCod_FVC(bool turbineReusable, ref byte[] buffer)
        {
            //nothing for this type of turbine
        }
        public virtual void SendCod_VC(bool turbineReusable, ref byte[] buffer)
        {
            //nothing for this type of turbine
        }
        public virtual void SendCod_MVV(bool turbineReusable, ref byte[] buffer)
        {
            //nothing for this type of turbine
        }
        public virtual void SendCod_OXY(bool plethysmographic, ref byte[] buffer)
        {

        }

        public virtual void SendCod_Calibration(bool turbineReusable, ref byte[] buffer)
        {
            //nothing for this type of turbine
        }

        public virtual void SendCod_TX_Calibration(byte msb_Fvc, byte lsb_Fvc, byte msb_Fivc, byte lsb_Fivc, ref byte[] buffer)
        {
            //nothing for this type of turbine
        }

        public virtual void SendCod_INFO_FVC_LAST_RT(ref byte[] buffer)
        {
            //nothing for this type of turbine
        }


        public virtual void ReceivedCod_INFO_FVC_LAST_RT_1(byte[] input, ref byte[] buffer)
        {
            //nothing for this type of turbine
        }

        public virtual void ReceivedCod_INFO_FVC_LAST_RT_2_P1(byte[] input, ref byte[] buffer)
        {
            //nothing for this type of turbine
        }

        public virtual void ReceivedCod_INFO_FVC_LAST_RT_2_P2(byte[] input, ref byte[] buffer)
        {
            //nothing for this type of turbine
        }

        public virtual void ReceivedCod_INFO_FVC_LAST_RT_2_P3(byte[] input, ref byte[] buffer)
        {
            //nothing for this type of turbine
        }
        public virtual void ReceivedCod_INFO_FVC_LAST_RT_2_P4(byte[] input, ref byte[] buffer)
        {
            //nothing for this type of turbine
        }

        public virtual void ReceivedCod_INFO_FVC_LAST_RT_2_P5(byte[] input, ref byte[] buffer)
        {
            //nothing for this type of turbine
        }

        public virtual void ReceivedCod_INFO_FVC_LAST_RT_2_P6(byte[] input, ref byte[] buffer)
        {
            //nothing for this type of turbine
        }

        public virtual void ReceivedCod_SPIRO_LAST_RT_VT(byte[] input, ref byte[] buffer)
        {
            //nothing for this type of turbine
        }

        public virtual void SendCod_INFO_MVV_LAST_RT(ref byte[] buffer)
        {
            //nothing for this type of turbine
        }

        public virtual void SendCod_INFO_VC_LAST_RT(ref byte[] buffer)
        {
            //nothing for this type of turbine
        }


        public virtual void ReceivedCod_MVV_LAST_RT_P1(byte[] input, ref byte[] buffer)
        {
            //nothing for this type of turbine
        }

        public virtual void ReceivedCod_VC_LAST_RT_P1(byte[] input, ref byte[] buffer)
        {
            //nothing for this type of turbine
        }

        public virtual void ReceivedCod_VC_LAST_RT_P2(byte[] input, ref byte[] buffer)
        {
            //nothing for this type of turbine
        }

        public virtual void ReceivedCod_VC_LAST_RT_P3(byte[] input, ref byte[] buffer)
        {
            //nothing for this type of turbine
        }



        public virtual void SendCod_OXY_RESULTS(ref byte[] buffer)
        {
            //nothing for this type of turbine
        }




        public virtual void ReceivedCod_OXY_RESULTS_BASE(byte[] input, ref byte[] buffer)
        {
            //nothing for this type of turbine
        }


        public virtual void ReceivedCod_OXY_RESULTS_BASE2(byte[] input, ref byte[] buffer)
        {
            //nothing for this type of turbine
        }

        public virtual void ReceivedCod_OXY_RESULTS_CURVE(byte[] input, ref byte[] buffer)
        {
            //nothing for this type of turbine
        }

        public virtual void SendCod_Curve10ms(ref byte[] buffer)
        {
        }


        internal virtual byte[] ReceivedCod_CURVE_10MS_VT_Response(byte[] inputBuffer)
        {
            int data_cnt = inputBuffer[4];
            Debug.WriteLine("ReceivedCod_CURVE_10MS_VT_Response");
            return inputBuffer.SubArray(5, data_cnt);
        }

        internal virtual (byte[], bool) ReceivedCod_CURVE_10MS_FT_Response(byte[] inputBuffer)
        {
            int data_cnt = inputBuffer[4];
            bool warning = (inputBuffer[2] == (byte)255 && inputBuffer[3] == (byte)255);
            Debug.WriteLine("ReceivedCod_CURVE_10MS_FT_Response");
            return (inputBuffer.SubArray(5, data_cnt), warning);
        }


    }
}
