/*
 * Drives a camera's FPGA and image sensor through vendor requests sent with the QHYCCD SDK on the
 * shared static camhandle, and backs the form's buttons. writeFPGA/readFPGA and
 * writeFPGA2/readFPGA2 reach two FPGA register banks, writeCMOS sets one sensor register, and the
 * LowLevelAx helpers send fixed-size command packets whose first byte is the opcode. Higher
 * helpers split 16- and 32-bit values into bytes with MSB/LSB and MSB3..MSB0 and write them to
 * adjacent registers, often as set-value-then-pulse-strobe sequences. Flash access has two paths
 * chosen by board_tp: value 4 uses the T35 routines, anything else the ASMI/EPCS routines. PLL
 * reconfiguration, remote update and on-chip flash follow the same pattern of data registers
 * followed by strobes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Text;
using System.Windows.Forms;
using System.Threading;
using System.Drawing.Imaging;

namespace SdkDemo08
{
    public partial class Form1 : Form
    {
        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Set to 1 while a camera counts as connected; DisConnection_Click only acts when it is 1,
        /// and both connection handlers reset it to 0.
        /// </summary>
        public int isConnect = 0;//camera connect flag
        uint x = 0;
        uint h = 0;
        System.Collections.Queue QHYQueue = new System.Collections.Queue();
        int counter_timer_top = 10;

        ushort[,] PhaseErrorScan = new ushort[8,22];
        ushort[,] PhaseEdgeScan = new ushort[8, 22];
        ushort[,] PhaseEdgeScanChanged = new ushort[8, 22];
        ushort[] InputDelayValue = new ushort[8];
        ushort[] BitPosition = new ushort[8];
        byte[] word_position = new byte[8];

        /// <summary>
        /// One 100-byte ID buffer per scanned camera index, filled in Connection_Click; there are
        /// slots for indexes 0 to 2.
        /// </summary>
        byte[][] id = new byte[3][];//camera ID ,max 3 camera connection
        /// <summary>
        /// Static, so every Form1 instance and every register helper here shares the same camera
        /// handle.
        /// </summary>
        public static IntPtr camhandle;//camera handle
        /// <summary>
        /// Holds the most recent SDK status that was stored; many calls below drop their status and
        /// never update it.
        /// </summary>
        uint ret;//SDK return code, 0 is success
        /// <summary>
        /// Compared with 4 in button64_Click and button65_Click to choose the T35 flash path over
        /// the EPCS path.
        /// </summary>
        byte board_tp;//board type, register 204
        byte sid;//flash SID, register 206
        /// <summary>
        /// Read by SetAsmi_Flashcs: 0 selects chip-select code 1, any other value selects code 2.
        /// </summary>
        int t35_flash_mode = 0;//T35 flash chip select
        long EndAddressPage0;
        long EndAddressPage1;
        uint upaddress;//flash address of the image being upgraded
        ushort year, month, day, subversion1, subversion2;
        ushort fpga_temp;
        bool isuserupdata;
      


        public Form1()
        {
            InitializeComponent();
        }

       



        /// <summary>
        /// Writes one register in the first FPGA bank: vendor request 0xb9 carries the value in
        /// wValue and the register number in wIndex, with a 1-byte payload. The buffer is only
        /// there to satisfy the call, and the SDK status is discarded.
        /// </summary>
        private void writeFPGA(ushort index, ushort value)
        {
            byte[] xdata =new byte[10];
            ASCOM.QHYCCD.libqhyccd.C_QHYCCDVendRequestWrite(camhandle, 0xb9, value, index, 1, xdata);
        }


        /// <summary>
        /// Reads one register in the first bank with request 0xbc and wValue 0, returning the first
        /// byte of the buffer. The status is not checked, so a failed read still returns that byte
        /// of a freshly zeroed buffer.
        /// </summary>
        private byte readFPGA(ushort index)
        {
            byte[] xdata = new byte[10];
            ASCOM.QHYCCD.libqhyccd.C_QHYCCDVendRequestRead(camhandle, 0xbc, 0, index, 1, xdata);
            return xdata[0];
        }
         /// <summary>
         /// Same as writeFPGA but with request 0xbd, which addresses the second FPGA register bank
         /// used by the idle, VMAX, SHR, single-frame, OCF and dual-config helpers.
         /// </summary>
         private void writeFPGA2(ushort index, ushort value)
        {
            byte[] xdata =new byte[10];
            ASCOM.QHYCCD.libqhyccd.C_QHYCCDVendRequestWrite(camhandle, 0xbd, value, index, 1, xdata);
        }
	/// <summary>
	/// Reads the second bank: it uses the same request 0xbc as readFPGA, but wValue 1 selects the
	/// bank instead of 0.
	/// </summary>
	private byte readFPGA2(ushort index)
	{
		byte[] xdata =new byte[10];
		ASCOM.QHYCCD.libqhyccd.C_QHYCCDVendRequestRead(camhandle,0xbc,1,index,1,xdata);  
		return xdata[0];
	}
	/// <summary>
	/// Each LowLevelAx helper builds a zeroed 16-byte packet whose byte 0 is the opcode from its
	/// name and sends it with request 0xd1. Here byte 1 is the mode and bytes 2-5 hold xbin and
	/// ybin high byte first; for example xbin 2 gives bytes 0x00, 0x02.
	/// </summary>
	private void LowLevelA0(byte mode, ushort xbin, ushort ybin)
	{
		byte[] xdata =new byte[16];
        ushort value = 0x00;
        ushort index = 0x00;
        xdata[0] = 0xa0;
		xdata[1] =mode;
		xdata[2] = MSB(xbin);
		xdata[3] = LSB(xbin);
		xdata[4] = MSB(ybin);
		xdata[5] = LSB(ybin);
        ASCOM.QHYCCD.libqhyccd.C_QHYCCDVendRequestWrite(camhandle, 0xd1, value, index, 16, xdata);
	}
	private void LowLevelA1(byte speed)
	{
		byte[] xdata =new byte[16];
        ushort value = 0x00;
        ushort index = 0x00;
        xdata[0] = 0xa1;
		xdata[1] = speed;
        ASCOM.QHYCCD.libqhyccd.C_QHYCCDVendRequestWrite(camhandle, 0xd1, value, index, 16, xdata);
	}
	/// <summary>
	/// Four 16-bit ROI fields follow the mode byte, each high byte first, in bytes 2-9 in the order
	/// x size, x start, y size, y start; bytes 10-15 stay zero.
	/// </summary>
	private void LowLevelA2(byte resmode, ushort roixsize, ushort roixstart,ushort roiysize,ushort roiystart)
	{
		byte[] xdata =new byte[16];
        ushort value = 0x00;
        ushort index = 0x00;
        xdata[0] = 0xa2;
		xdata[1] = resmode;
		xdata[2] = MSB(roixsize);
		xdata[3] = LSB(roixsize);
		xdata[4] = MSB(roixstart);
		xdata[5] = LSB(roixstart);
		xdata[6] = MSB(roiysize);
		xdata[7] = LSB(roiysize);
		xdata[8] = MSB(roiystart);
		xdata[9] = LSB(roiystart);
        ASCOM.QHYCCD.libqhyccd.C_QHYCCDVendRequestWrite(camhandle, 0xd1, value, index, 16, xdata);
	}
	/// <summary>
	/// The 32-bit exposure goes into bytes 1-4 high byte first; for example 1000000 = 0x000F4240 is
	/// sent as 00 0F 42 40.
	/// </summary>
	private void LowLevelA3(uint exptime)
	{
		byte[] xdata =new byte[16];
        ushort value = 0x00;
        ushort index = 0x00;
        xdata[0] = 0xa3;
		xdata[1] = MSB3(exptime);
		xdata[2] = MSB2(exptime);
		xdata[3] = MSB1(exptime);
		xdata[4] = MSB0(exptime);
        ASCOM.QHYCCD.libqhyccd.C_QHYCCDVendRequestWrite(camhandle, 0xd1, value, index, 16, xdata);
	}	
	/// <summary>
	/// Six 16-bit gains, analog then digital for R, G and B, fill bytes 1-12 high byte first. The
	/// two later assignments store the same bytes again, so the packet is unchanged by them.
	/// </summary>
	private void LowLevelA4(ushort againR,ushort dgainR,ushort againG,ushort dgainG,ushort againB,ushort dgainB)
	{
		byte[] xdata =new byte[16];
        ushort value = 0x00;
        ushort index = 0x00;
        xdata[0] = 0xa4;
		xdata[1] = MSB(againR);
		xdata[2] = LSB(againR);
		xdata[3] = MSB(dgainR);
		xdata[4] = LSB(dgainR);
		xdata[5] = MSB(againG);
		xdata[6] = LSB(againG);
		xdata[7] = MSB(dgainG);
		xdata[8] = LSB(dgainG);
		xdata[9] = MSB(againB);
		xdata[10] = LSB(againB);
		xdata[11] = MSB(dgainB);
		xdata[12] = LSB(dgainB);
		
		xdata[1] = MSB(againR);
		xdata[3] = MSB(dgainR);
        ASCOM.QHYCCD.libqhyccd.C_QHYCCDVendRequestWrite(camhandle, 0xd1, value, index, 16, xdata);
	}	
	private void LowLevelA5(byte usbtraffic)
	{
		byte[] xdata =new byte[16];
        ushort value = 0x00;
        ushort index = 0x00;
        xdata[0] = 0xa5;
		xdata[1] = usbtraffic;
        ASCOM.QHYCCD.libqhyccd.C_QHYCCDVendRequestWrite(camhandle, 0xd1, value, index, 16, xdata);
	}
	
	private void LowLevelA6(byte command)
	{
		byte[] xdata =new byte[16];
        ushort value = 0x00;
        ushort index = 0x00;
        xdata[0] = 0xa6;
        xdata[1] = command;
        ASCOM.QHYCCD.libqhyccd.C_QHYCCDVendRequestWrite(camhandle, 0xd1, value, index, 16, xdata);
	}
	
	private void LowLevelA7(byte data)
	{
		byte[] xdata =new byte[16];
        ushort value = 0x00;
        ushort index = 0x00;
        xdata[0] = 0xa7;
		xdata[1] = data;
        ASCOM.QHYCCD.libqhyccd.C_QHYCCDVendRequestWrite(camhandle, 0xd1, value, index, 16, xdata);
	}
	
	/// <summary>
	/// Two sets of R, G and B offsets fill bytes 1-12, each value high byte first.
	/// </summary>
	private void LowLevelA8(ushort offset1R,ushort offset1G,ushort offset1B,ushort offset2R,ushort offset2G,ushort offset2B)
	{
		byte[] xdata =new byte[16];
        ushort value = 0x00;
        ushort index = 0x00;
        xdata[0] = 0xa8;
		xdata[1] = MSB(offset1R);
		xdata[2] = LSB(offset1R);
		xdata[3] = MSB(offset1G);
		xdata[4] = LSB(offset1G);
		xdata[5] = MSB(offset1B);
		xdata[6] = LSB(offset1B);
		xdata[7] = MSB(offset2R);
		xdata[8] = LSB(offset2R);
		xdata[9] = MSB(offset2G);
		xdata[10] = LSB(offset2G);
		xdata[11] = MSB(offset2B);
		xdata[12] = LSB(offset2B);
        ASCOM.QHYCCD.libqhyccd.C_QHYCCDVendRequestWrite(camhandle, 0xd1, value, index, 16, xdata);
	}
	
	private void LowLevelA9(byte data)
	{
		byte[] xdata =new byte[16];
        ushort value = 0x00;
        ushort index = 0x00;
        xdata[0] = 0xa9;
		xdata[1] = data;
        ASCOM.QHYCCD.libqhyccd.C_QHYCCDVendRequestWrite(camhandle, 0xd1, value, index, 16, xdata);
	}
	
	/// <summary>
	/// Sends a 64-byte 0xad packet in which bytes 1-19 are filled from the highest index down,
	/// bytes 20-32 are zeroed explicitly, and bytes 33-63 stay zero from allocation.
	/// </summary>
	private void LowLevelAD()
	{
		ushort hblanking = 8;
		ushort vblanking = 15523;
		
		byte[] data =new byte[64];
        ushort value = 0x00;
        ushort index = 0x00;
	
		byte shr0;
		byte shr1;
		byte vmax0;
		byte vmax1;
		
		// With hblanking 8 this is 0xc03a | 0x2000 | 0x400 = 0xe43a, so shr0 becomes 0x3a.
		ushort hmax 	= (ushort)(0x0c03a | (hblanking<<10) | (hblanking <<7) );
		shr0			=	LSB(hmax);
		shr1 			= 	MSB(hmax);
		// The 0x3fff mask keeps 14 bits; 15523 = 0x3ca3 fits, so vmax0 = 0xa3 and vmax1 = 0x3c.
		vmax0 			= 	LSB((ushort)(vblanking & 0x3fff));
		vmax1 			= 	MSB((ushort)(vblanking & 0x3fff));
		
		data[0] = 0xad;

		data[0+32] = 0;	
		data[0+31] = 0;			
		data[0+30] = 0;			
		data[0+29] = 0;			
		data[0+28] = 0;			
		data[0+27] = 0;			
		data[0+26] = 0;			
		data[0+25] = 0;			
		data[0+24] = 0;			
		data[0+23] = 0;	
		data[0+22] = 0;			
		data[0+21] = 0;			
		data[0+20] = 0;			
		data[0+19] = 0x80;	
		data[0+18] = 0x76;	
		data[0+17] = 0x75;
		data[0+16] = 0x1c;
		data[0+15] = 0;
		data[0+14] = 0;
		// The vertical value goes low byte at index 13 and high byte at index 12, so it reads high
		// byte first in ascending order.
		data[0+13] = vmax0;
		data[0+12] = vmax1;
		data[0+11] = 0x38;
		data[0+10] = 0xa6;
		data[0+9] = 0x66;
		data[0+8] = 0x6d;
		data[0+7] = shr0;
		data[0+6] = 0xdf;
		data[0+5] = 0x24;
		data[0+4] = 0xcb;
		data[0+3] = 0x77;
		data[0+2] = 0x15;
		data[0+1] = 0x05;
        ASCOM.QHYCCD.libqhyccd.C_QHYCCDVendRequestWrite(camhandle, 0xd1, value, index, 64, data);
	}
	
	/// <summary>
	/// Sends one sensor register write (request 0xb8) with the register address in wIndex and the
	/// value as the single payload byte. Only the low 8 bits of value are kept, so callers split
	/// wider values over two registers.
	/// </summary>
	private void writeCMOS(ushort index,ushort value)
	{
		byte[] data =new byte[64];
		data[0] = (byte)value;
        ASCOM.QHYCCD.libqhyccd.C_QHYCCDVendRequestWrite(camhandle, 0xb8, 0, index, 1, data);
	}
	
	/// <summary>
	/// Returns bits 8-15: for 0x1234 the mask gives 0x1200 and dividing by 0x100 gives 0x12.
	/// </summary>
	private byte MSB(ushort i)
	{
		return (byte)(((i & 0xff00))/(0x100));
	}
	private byte LSB(ushort i)
	{
		return (byte)(i & 0xff);
	}
	/// <summary>
	/// MSB3 to MSB0 return bytes 3 to 0 of a 32-bit value; for 0x12345678 they give 0x12, 0x34,
	/// 0x56 and 0x78.
	/// </summary>
	private byte MSB3(uint i)
	{
		return (byte)((i & 0xff000000)/(0x1000000));
	}
	private byte MSB2(uint i)
	{
		return (byte)((i & 0x00ff0000)/(0x10000));
	}
	private byte MSB1(uint i)
	{
		return (byte)((i & 0x0000ff00)/(0x100));
	}
	
	
	private byte MSB0(uint i)
	{
		return (byte)(i & 0xff);
	}
	
	
	private void enableDDR(bool i)
	{
		if(i) writeFPGA(30,0x01);
		else writeFPGA(30,0x00);
	}
	
	/// <summary>
	/// Holds first-bank register 0 at 1 for 100 ms, then returns it to 0. This blocks the calling
	/// UI thread for that time.
	/// </summary>
	private void resetCMOS()
	{
		writeFPGA(0,0x01);
		Thread.Sleep(100);
		writeFPGA(0,0x00);
	}
	
	/// <summary>
	/// setIDLE writes 0 and releaseIDLE writes 1 to second-bank register 8; setSHR and
	/// button18_Click bracket work between the two.
	/// </summary>
	private void setIDLE()
	{
		writeFPGA2(8,0x00);
	}
	
	private void releaseIDLE()
	{
		writeFPGA2(8,0x01);
	}
	
	private void AMPV_ON()
	{
		writeFPGA(36,0x00);
	}
	private void AMPV_OFF()
	{
		writeFPGA(36,0x01);
	}
	private void BIT8()
	{
		writeFPGA(2,0x00);
	}
	private void BIT16()
	{
		writeFPGA(2,0x01);
	}
	
	/// <summary>
	/// Each 16-bit sensor setting below is stored in two adjacent 8-bit registers, with the low
	/// byte at the lower address; the order of the two writes varies between helpers.
	/// </summary>
	private void setHCOUNT1(ushort i)
	{
		writeCMOS(0x3084,LSB(i));
		writeCMOS(0x3085,MSB(i));
	}
	private void setHCOUNT2(ushort i)
	{
		writeCMOS(0x3086,LSB(i));
		writeCMOS(0x3087,MSB(i));
	}
	
	
	/// <summary>
	/// Writes the 32-bit value to second-bank registers 0x0b-0x0e, low byte first; 70000 =
	/// 0x00011170 gives 0x70, 0x11, 0x01, 0x00.
	/// </summary>
	private void setVMAX(uint i)
	{
		writeFPGA2(0x0b,MSB0(i));
		writeFPGA2(0x0c,MSB1(i));
		writeFPGA2(0x0d,MSB2(i));
		writeFPGA2(0x0e,MSB3(i));
	
	}
	private void setHMAX(ushort i)
	{
		writeCMOS(0x30ad,MSB(i));
		writeCMOS(0x30ac,LSB(i));
	}
	
	
	/// <summary>
	/// Same byte layout as setVMAX in registers 0x0f-0x12, but all four byte writes happen while
	/// register 8 is held at 0 by setIDLE, and releaseIDLE then sets it back to 1.
	/// </summary>
	private void setSHR(uint i)
	{
		setIDLE();
		writeFPGA2(0x0f,MSB0(i));
		writeFPGA2(0x10,MSB1(i));
		writeFPGA2(0x11,MSB2(i));
		writeFPGA2(0x12,MSB3(i));
		releaseIDLE();
	}
	private void setSVR(ushort i)
	{
		writeCMOS(0x300f,MSB(i));
		writeCMOS(0x300e,LSB(i));
	}
	
	
	private void setCropH_ENABLE(bool i)
	{
		if(i) writeCMOS(0x3034,0x01);
		else  writeCMOS(0x3034,0x00);
	}
	private void setHSTART(ushort i)
	{
		writeCMOS(0x3037 ,MSB(i));	
		writeCMOS(0x3036 ,LSB(i));
	}
	private void setHEND(ushort i)
	{

		writeCMOS(0x3039 ,MSB(i));
		writeCMOS(0x3038 ,LSB(i));
	}
	private void setWriteVSize(ushort i)
	{
		writeCMOS(0x3131 ,MSB(i));
		writeCMOS(0x3130 ,LSB(i));
	}
	private void setYoutSize(ushort i)
	{
		writeCMOS(0x3133,MSB(i));
		writeCMOS(0x3132,LSB(i));
	}
	/// <summary>
	/// Only the low byte is written, so values above 255 lose their upper bits; setDigitalGain and
	/// setOffset work the same way.
	/// </summary>
	private void setOpticBlackSizeV(ushort i)
	{
		writeCMOS(0x312f,LSB(i));
	}
	private void setCropV_ENABLE(bool i)
	{
		if (i) writeCMOS(0x30dd, 0x01);
		else writeCMOS(0x30dd, 0x00);
	}
	private void setCropV_START(ushort i)
	{
		writeCMOS(0x30e1 ,MSB(i));
		writeCMOS(0x30e0 ,LSB(i));
	}
	private void setCropV_SIZE(ushort i)
	{
		writeCMOS(0x30df ,MSB(i));
		writeCMOS(0x30de ,LSB(i));
	}

	private void setAnalogGain(ushort i)
	{
		writeCMOS(0x300b,MSB(i));
		writeCMOS(0x300a,LSB(i));
	}
	private void setDigitalGain(ushort i)
	{
		writeCMOS(0x3012,LSB(i));
	}
	
	
	private void setOffset(ushort i)
	{
		writeCMOS(0x3042,LSB(i));
	}
	
	private void setHGC(bool i)
	{
		if(i) writeCMOS(0x3092,0x01);
		else writeCMOS(0x3092,0x00);
	}

    /// <summary>
    /// Writes the delay to register 91, then drives strobe register 92 through 0, 1, 0 with 100 ms
    /// between steps, about 300 ms of blocking in total.
    /// </summary>
    private void setDelay(byte i)
    {
        writeFPGA(91, i);
        Thread.Sleep(100);
        writeFPGA(92, 0);
        Thread.Sleep(100);
        writeFPGA(92, 1);
        Thread.Sleep(100);
        writeFPGA(92, 0);
    }

    /// <summary>
    /// Spreads a 32-bit address high byte first over registers 129-132; 0x2000000 becomes 0x02,
    /// 0x00, 0x00, 0x00. Register 132 is also the register SetAsmi_Flashcs writes.
    /// </summary>
    private void setRemoteUpdateAddress(uint address)
    {
        ushort addr3 = MSB3(address);
        ushort addr2 = MSB2(address);
        ushort addr1 = MSB1(address);
        ushort addr0 = MSB0(address);
        writeFPGA(129, addr3);
        writeFPGA(130, addr2);
        writeFPGA(131, addr1);
        writeFPGA(132, addr0);
    }
    private void setRemoteUpdateParam(ushort value)
    {
        writeFPGA(133, value);
    }
    private void RemoteUpdateReadParam(ushort value)
    {
        writeFPGA(134, value);
    }
    private void setRemoteUpdateReadSource(ushort value)
    {
        writeFPGA(135, value);
    }
    private void RemoteUpdateReconfig(ushort value)
    {
        writeFPGA(136, value);
    }
    private void RemoteUpdateReset(ushort value)
    {
        writeFPGA(137, value);
    }
    private void RemoteUpdateResetTimer(ushort value)
    {
        writeFPGA(138, value);
    }
    private void RemoteUpdateWriteParam(ushort value)
    {
        writeFPGA(139, value);
    }

    /// <summary>
    /// Writes the chip-select code to register 132: 1 or 2 depending on t35_flash_mode when en is
    /// 1, and 0 for any other en.
    /// </summary>
    private void SetAsmi_Flashcs(byte en)
    {
        if (en == 1)
        {
            if (t35_flash_mode == 0) writeFPGA(132, 1);
            else writeFPGA(132, 2);
        }
        else
        {
            writeFPGA(132, 0);
        }
    }
    /// <summary>
    /// Writes a 24-bit address high byte first to registers 106-108; register 105, the top byte in
    /// setAsmiAddress, is not touched.
    /// </summary>
    private void SetT35AsmiAddress(uint address)
    {
        ushort addr2 = MSB2(address);
        ushort addr1 = MSB1(address);
        ushort addr0 = MSB0(address);
        writeFPGA(106, addr2);
        writeFPGA(107, addr1);
        writeFPGA(108, addr0);
    }
    /// <summary>
    /// Writes a 32-bit address high byte first to registers 105-108.
    /// </summary>
    private void setAsmiAddress(uint address)
    {
        ushort addr3 = MSB3(address);
        ushort addr2 = MSB2(address);
        ushort addr1 = MSB1(address);
        ushort addr0 = MSB0(address);
        writeFPGA(105, addr3);
        writeFPGA(106, addr2);
        writeFPGA(107, addr1);
        writeFPGA(108, addr0);
    }
    private void AsmiBulkErase(ushort value)
    {
    }
    private void setAsmiData(ushort value)
    {
        writeFPGA(110, value);
    }
    private void AsmiRen(ushort value)
    {
        writeFPGA(111, value);
    }
    private void AsmiRead(ushort value)
    {
        writeFPGA(112, value);
    }
    private void AsmiReadSID(ushort value)
    {
        writeFPGA(113, value);
    }
    private void AsmiReadStatus(ushort value)
    {
        writeFPGA(114, value);
    }
    private void AsmiReset(ushort value)
    {
        writeFPGA(115, value);
    }
    private void AsmiSectorErase(ushort value)
    {
        writeFPGA(116, value);
    }
    private void AsmiSectorProtect(ushort value)
    {
        writeFPGA(117, value);
    }
    private void AsmiShiftBytes(ushort value)
    {
        writeFPGA(118, value);
    }
    private void AsmiWren(ushort value)
    {
        writeFPGA(119, value);
    }
    private void AsmiWrite(ushort value)
    {
        writeFPGA(120, value);
    }

    /// <summary>
    /// Closes the handle and releases SDK resources only when isConnect is 1. The form is reset
    /// whatever the release returns, and "success" is shown only when it returns 0.
    /// </summary>
    private void DisConnection_Click(object sender, EventArgs e)
    {
        if (isConnect == 1)
        {
            ASCOM.QHYCCD.libqhyccd.CloseQHYCCD(camhandle);//close camera handle
            ret = ASCOM.QHYCCD.libqhyccd.ReleaseQHYCCDResource();//release SDK resource
            isConnect = 0;//set camera status flag unconnect
            Connection.Text = "scan";//button function scan camera
            if (ret == 0)//success
            {
                MessageBox.Show("success");
            }
            richTextBox1.Clear();
            

        }
        else
        {
            MessageBox.Show("no camera connection");
        }
    }


    /// <summary>
    /// Closes any handle and releases resources first, then reinitialises the SDK and scans again.
    /// Only cameras whose GetQHYCCDId returns 0 are added to comboBox2. The scan count must fit in
    /// a byte.
    /// </summary>
    private void Connection_Click(object sender, EventArgs e)
    {
        ASCOM.QHYCCD.libqhyccd.CloseQHYCCD(camhandle);//close camera handle
        ret = ASCOM.QHYCCD.libqhyccd.ReleaseQHYCCDResource();//release SDK resource
        isConnect = 0;
        Connection.Text = "SCAN";
        richTextBox1.Clear();
        comboBox2.Items.Clear();
        ASCOM.QHYCCD.libqhyccd.InitQHYCCDResource();
        byte num = 0;
        num = Convert.ToByte(ASCOM.QHYCCD.libqhyccd.ScanQHYCCD());
        string tmp = "";
        for (byte i = 0; i < num; i++)
        {
            id[i] = new byte[100];
            if (ASCOM.QHYCCD.libqhyccd.GetQHYCCDId(i, id[i]) == 0)
            {
                // The whole 100-byte buffer is decoded, so zero bytes after the ID text become
                // '\0' characters in the list entry.
                tmp = Encoding.ASCII.GetString(id[i]);
                comboBox2.Items.Add(tmp);
            }
         }
        MessageBox.Show("SCAN DONE");
    }

    private void label5_Click(object sender, EventArgs e)
    {

    }

    private void label8_Click(object sender, EventArgs e)
    {

    }

    private void label1_Click(object sender, EventArgs e)
    {

    }

    private void label13_Click(object sender, EventArgs e)
    {

    }

    private void label9_Click(object sender, EventArgs e)
    {

    }

    private void button11_Click(object sender, EventArgs e)
    {

    }
    /// <summary>
    /// Second-bank register 0x82 turns single-frame mode on (1) or off (0).
    /// </summary>
    private void enableSingleFrame(bool i)
    {
        if (i) writeFPGA2(0x82, 0x01);
        else writeFPGA2(0x82, 0x00);

    }
    /// <summary>
    /// The start value is written whole to 0x83; end is split, high byte to 0x84 and low byte to
    /// 0x85.
    /// </summary>
    private void setSingleFrame(ushort start, ushort end)
    {
        writeFPGA2(0x83, start);
        writeFPGA2(0x84, MSB(end));
        writeFPGA2(0x85, LSB(end));
    }
    private void checkBox2_CheckedChanged(object sender, EventArgs e)
    {

    }

    private void Form1_Load(object sender, EventArgs e)
    {
    
    // Setting Parent to null removes these four tabs from their tab control when the form loads.
    tabPage1.Parent = null;
    tabPage2.Parent = null;
    tabPage3.Parent = null;
    tabPage7.Parent = null;
    }

    private void hScrollBar15_Scroll(object sender, ScrollEventArgs e)
    {

    }

    private void textBoxFpgaIndex_TextChanged(object sender, EventArgs e)
    {

    }

    private void textBoxFpgaValue_TextChanged(object sender, EventArgs e)
    {

    }

    private void button7_Click(object sender, EventArgs e)
    {
        PLL_RECONFIG(0x01);
    }

    private void label18_Click(object sender, EventArgs e)
    {

    }

    private void label19_Click(object sender, EventArgs e)
    {

    }

    private void textBox1_TextChanged_1(object sender, EventArgs e)
    {

    }

    private void textBoxValue_TextChanged(object sender, EventArgs e)
    {

    }

    private void button10_Click(object sender, EventArgs e)
    {
        PLL_RECONFIG(0x02);
    }

    /// <summary>
    /// Pulses register 0 like resetCMOS, but with no pause between setting and clearing it.
    /// </summary>
    private void button11_Click_1(object sender, EventArgs e)
    {
        writeFPGA(0, 1);
        writeFPGA(0, 0);
    }

    private void button13_Click(object sender, EventArgs e)
    {

        resetCMOS();
    }

    private void label20_Click(object sender, EventArgs e)
    {

    }

    /// <summary>
    /// Picks one of four fixed 18-byte tables for i = 0, 1, 2 or 0xff; any other i leaves all 18
    /// bytes zero. The table is then loaded into the FPGA one byte at a time and applied.
    /// </summary>
    private void PLL_RECONFIG(ushort i)
    {
        byte[] aa = new byte[18];

        if (i == 0)//640M
        {
            aa[0] = 0x30;
            aa[1] = 0x18;
            aa[2] = 0x20;
            aa[3] = 0x10;
            aa[4] = 0x0f;
            aa[5] = 0x0f;
            aa[6] = 0x85;
            aa[7] = 0x80;
            aa[8] = 0xc0;
            aa[9] = 0x00;
            aa[10] = 0x00;
            aa[11] = 0x4c;
            aa[12] = 0x06;
            aa[13] = 0x00;
            aa[14] = 0x04;
            aa[15] = 0x06;
            aa[16] = 0x00;
            aa[17] = 0x30;
        }
        else
            if (i == 1)//800M
            {
                aa[0] = 0x48;
                aa[1] = 0x24;
                aa[2] = 0x20;
                aa[3] = 0x28;
                aa[4] = 0x0f;
                aa[5] = 0x0f;
                aa[6] = 0x84;
                aa[7] = 0xc0;
                aa[8] = 0x60;
                aa[9] = 0x80;
                aa[10] = 0x40;
                aa[11] = 0x12;
                aa[12] = 0x09;
                aa[13] = 0x00;
                aa[14] = 0x04;
                aa[15] = 0x06;
                aa[16] = 0x02;
                aa[17] = 0x30;
 
            }
            else
                if (i == 2)//1G
                {
                    aa[0] = 0x48;
                    aa[1] = 0x24;
                    aa[2] = 0x20;
                    aa[3] = 0x28;
                    aa[4] = 0x0f;
                    aa[5] = 0x0f;
                    aa[6] = 0x84;
                    aa[7] = 0xc0;
                    aa[8] = 0x60;
                    aa[9] = 0x80;
                    aa[10] = 0x40;
                    aa[11] = 0x2a;
                    aa[12] = 0x15;
                    aa[13] = 0x00;
                    aa[14] = 0x04;
                    aa[15] = 0x06;
                    aa[16] = 0x02;
                    aa[17] = 0x30;
                }
        else
                    if (i == 0xff)//reset
                    {
                        aa[0] = 0x80;
                        aa[1] = 0x00;
                        aa[2] = 0x00;
                        aa[3] = 0x00;
                        aa[4] = 0x00;
                        aa[5] = 0x00;
                        aa[6] = 0x00;
                        aa[7] = 0x00;
                        aa[8] = 0x00;
                        aa[9] = 0x00;
                        aa[10] = 0x00;
                        aa[11] = 0x00;
                        aa[12] = 0x00;
                        aa[13] = 0x00;
                        aa[14] = 0x00;
                        aa[15] = 0x00;
                        aa[16] = 0x00;
                        aa[17] = 0x01;
                    }
        // Both strobes start low so that each pulse in the loop is a clean 0 to 1 to 0 edge.
        writeFPGA(102, 0);
        writeFPGA(103, 0);
        byte j;
        for(j=0;j<18;j++)
        {
            // For byte j: data goes to register 100, its index to 101, and a pulse on 102 latches
            // it. After all 18, a pulse on 103 applies the table.
            writeFPGA(100, aa[j]);    
            writeFPGA(101, j);
            writeFPGA(102, 1);
            writeFPGA(102, 0);
        }
        writeFPGA(103, 1);
        writeFPGA(103, 0);

        Thread.Sleep(10);
        // Same 0, 1, 0 sequence on register 83 that PLL1_RESET uses.
        writeFPGA(83, 0); writeFPGA(83, 1); writeFPGA(83, 0);//release PLL reset

        // Register 0 is left at 1 here; resetCMOS and button11_Click_1 are the places that set it
        // back to 0.
        writeFPGA(0,1);

        PLL2_RESET();
    }

    private void button15_Click(object sender, EventArgs e)
    {
        PLL_RECONFIG(0x00);

    }

    private void button15_Click_1(object sender, EventArgs e)
    {
        setSVR(0x0000);
        writeCMOS(0x3002, 0x01);
    }

    private void button16_Click(object sender, EventArgs e)
    {
        PLL2_DPA(0x02, 0x00);
        PLL2_DPA(0x04, 0x00);
    }

    private void textBoxIndex_TextChanged(object sender, EventArgs e)
    {

    }

    private void textBox2_TextChanged(object sender, EventArgs e)
    {

    }

    private void label10_Click(object sender, EventArgs e)
    {

    }

    private void label11_Click(object sender, EventArgs e)
    {

    }

    private void button18_Click(object sender, EventArgs e)
    {
        setIDLE();
        Thread.Sleep(100);
        releaseIDLE();
        Thread.Sleep(100);
    }

    private void button19_Click(object sender, EventArgs e)
    {
        PLL2_DPA(0x02, 0x01);
        PLL2_DPA(0x04, 0x01);

    }

    private void label16_Click(object sender, EventArgs e)
    {

    }

    private void timer1_Tick(object sender, EventArgs e)
    {
    }

    private void label53_Click(object sender, EventArgs e)
    {

    }

    private void radioButton16bit_CheckedChanged(object sender, EventArgs e)
    {

    }



    private void button44_Click(object sender, EventArgs e)
    {

    }

    private void button45_Click(object sender, EventArgs e)
    {

    }

    private void button45_Click_1(object sender, EventArgs e)
    {
    }

    private void PLL1_RESET()
    {
        writeFPGA(83, 0); 
        writeFPGA(83, 1); 
        writeFPGA(83, 0);//release PLL reset

    }
    private void PLL2_RESET()
    {
        writeFPGA(87, 0);
        writeFPGA(87, 1);
        writeFPGA(87, 0);//release PLL reset

    }
    /// <summary>
    /// Writes channel to register 80 and direction to 81, then pulses 82 once; PLL2_DPA does the
    /// same with registers 84-86.
    /// </summary>
    private void PLL1_DPA(ushort channel, ushort direction)
    {
        writeFPGA(80, channel);                 
        writeFPGA(81, direction);                 
        writeFPGA(82, 1);
        writeFPGA(82, 0);           
    }
    private void PLL2_DPA(ushort channel, ushort direction)
    {
        writeFPGA(84, channel);
        writeFPGA(85, direction);
        writeFPGA(86, 1);
        writeFPGA(86, 0);
    }
    private void button45_Click_2(object sender, EventArgs e)
    {
        PLL1_RESET();
    }

    private void labelWordPosition_Click(object sender, EventArgs e)
    {

    }

    private void button9_Click_1(object sender, EventArgs e)
    {

    }

    private void button12_Click_1(object sender, EventArgs e)
    {

    }

    /// <summary>
    /// Only loads the address and the parameter; unlike button57_Click it does not pulse register
    /// 139 afterwards.
    /// </summary>
    private void button51_Click(object sender, EventArgs e)
    {
        setRemoteUpdateAddress(0x332211);
        setRemoteUpdateParam(4);//copy f0 to fc
    }

    private void setHDRMode(ushort i)
    {
        writeFPGA(96, i);
    }
    private void checkBox2_CheckedChanged_1(object sender, EventArgs e)
    {

    }

    private void button55_Click(object sender, EventArgs e)
    {
        RemoteUpdateReset(0x01);
        Thread.Sleep(50);
        RemoteUpdateReset(0x00);

    }

    /// <summary>
    /// Parameter 5 and address 1 are loaded, then the write is started by a 1-to-0 pulse on
    /// register 139.
    /// </summary>
    private void button56_Click(object sender, EventArgs e)
    {
        setRemoteUpdateParam(0x05);//write data
        setRemoteUpdateAddress(0x01);//data
        RemoteUpdateWriteParam(0x01);
        RemoteUpdateWriteParam(0x00);
    }
 
    /// <summary>
    /// Loads address 0x2000000 and parameter 4, then pulses register 139 to start the operation.
    /// </summary>
    private void button57_Click(object sender, EventArgs e)
    {
        setRemoteUpdateAddress(0x2000000);//2	megabit
        setRemoteUpdateParam(4);//Copy	Flash	Sector	to	overwrite	Sector	_0
        RemoteUpdateWriteParam(0x01);
        RemoteUpdateWriteParam(0x00);

    }

    private void button58_Click(object sender, EventArgs e)
    {
        setRemoteUpdateAddress(0x00);
        setRemoteUpdateParam(3);//Erase	Flash	Sector _0
        RemoteUpdateWriteParam(0x01);
        RemoteUpdateWriteParam(0x00);
    }

    private void button59_Click(object sender, EventArgs e)
    {
        RemoteUpdateReconfig(0x01);
        RemoteUpdateReconfig(0x00);
    }
    /// <summary>
    /// remote update read back 
    /// </summary>
    private void button60_Click(object sender, EventArgs e)
    {
        // Both fields are parsed as decimal; text that is not a number makes Convert throw before
        // any register is written.
        setRemoteUpdateParam(Convert.ToUInt16(textBoxRemoteUpdateReadIndex.Text));
        setRemoteUpdateReadSource(Convert.ToUInt16(textBoxRemoteUpdateReadSource.Text));
        RemoteUpdateReadParam(0x01);
        // The read strobe is held high for 500 ms on the UI thread before it is cleared.
        Thread.Sleep(500);
        RemoteUpdateReadParam(0x00);
    }

    private void button61_Click(object sender, EventArgs e)
    {
        RdFpgaVersion();
    }

    private void button62_Click(object sender, EventArgs e)
    {
        setRemoteUpdateAddress(0x20);  //set boot code addr                 
        setRemoteUpdateParam(4);
        RemoteUpdateWriteParam(1);
        RemoteUpdateWriteParam(0);
    }

    private void button63_Click(object sender, EventArgs e)
    {
        // Pulses the SID read strobe, then shows register 206 (the field comment's SID register)
        // in hex on the button.
        AsmiReadSID(0x01);
        AsmiReadSID(0x00);
        byte i = readFPGA(206);
        button63.Text = i.ToString("X");
    }

    /// <summary>
    /// Loads the 32-bit address, raises the read and read-enable strobes together, lowers them,
    /// then returns the byte in register 205.
    /// </summary>
    private byte readEPCS(uint address)
    {
        setAsmiAddress(address);
        AsmiRead(1);
        AsmiRen(1);
	    AsmiRead(0);
        AsmiRen(0);
	    return readFPGA(205);
    }

    private void SetFlashdataNum(byte num)
    {
        writeFPGA(135, num);
    }

    /// <summary>
    /// Opens the T35 chip (write protect off, chip select on, data count 0), sets a 24-bit address
    /// and pulses read. After 1 ms it samples register 205, then restores write protect and
    /// deselects the chip.
    /// </summary>
    private byte readT35flash(uint address)
    {
 
        setT35Flash_WP(false);
        SetAsmi_Flashcs(1);
        SetFlashdataNum(0);
        SetT35AsmiAddress(address);
        AsmiRead(1);
        AsmiRead(0);
        Thread.Sleep(1);
        byte i = readFPGA(205);
        setT35Flash_WP(true);
        SetAsmi_Flashcs(0);
      
        return i;
    }


    /// <summary>
    /// Splits the address for the 64-byte vendor read 0xE1: the upper 16 bits go to wIndex and the
    /// lower 16 to wValue, so 0x00123456 gives index 0x0012 and value 0x3456. xdata must hold at
    /// least 64 bytes.
    /// </summary>
    private void readEPCS_VendE1(uint shiftAddress, byte[] xdata)
    {
        ushort value;
        ushort index;

        index = (ushort)(shiftAddress / 0x10000);
        value = (ushort)(shiftAddress & 0xFFFF);
        ASCOM.QHYCCD.libqhyccd.C_QHYCCDVendRequestRead(camhandle, 0xE1, value, index, 64, xdata);
    }

    /// <summary>
    /// Same address split and 64-byte read, using request 0xE3.
    /// </summary>
    private void readOnChipFlash_VendE3(uint shiftAddress, byte[] xdata)
    {
        ushort value;
        ushort index;

        index = (ushort)(shiftAddress / 0x10000);
        value = (ushort)(shiftAddress & 0xFFFF);
        ASCOM.QHYCCD.libqhyccd.C_QHYCCDVendRequestRead(camhandle, 0xE3, value, index, 64, xdata);
    }

     /// <summary>
     /// Uses the same chip setup as readT35flash. It pulses register 140 to clear the FIFO, writes
     /// value to register 110 while register 255 is high, then restores write protect and deselects
     /// the chip.
     /// </summary>
     private void writeT35flash_one(uint address,ushort value)
     {
         setT35Flash_WP(false);
         SetAsmi_Flashcs(1);
         SetFlashdataNum(0);
         SetT35AsmiAddress(address);

                    writeFPGA(140, 1);// ;set fifo aclr     
                    writeFPGA(140, 0);

                    writeFPGA(255, 1);// ;write fifo	
                    setAsmiData(value);
                    writeFPGA(255, 0);

        setT35Flash_WP(true);
        SetAsmi_Flashcs(0);

    }
     /// <summary>
     /// Loads data, then the address, raises write-enable, pulses write, and lowers write-enable,
     /// so data and address are in place before the write edge.
     /// </summary>
     private void writeEPCS( uint address, ushort value)
	{
        
        setAsmiData(value);
        setAsmiAddress(address);
        AsmiWren(0x01);
        AsmiWrite(0x01);
        AsmiWrite(0x00);
        AsmiWren(0x00);
    }

    /// <summary>
    /// Writes the 32-bit data high byte first to second-bank registers 156-159; setOCF_address
    /// writes a 24-bit address to 160-162.
    /// </summary>
    private void setOCF_data(uint value)
    {
        writeFPGA2(156, MSB3(value));
        writeFPGA2(157, MSB2(value));
        writeFPGA2(158, MSB1(value));
        writeFPGA2(159, MSB0(value));
    }
    private void setOCF_address(uint value)
    {
        writeFPGA2(160, MSB2(value));
        writeFPGA2(161, MSB1(value));
        writeFPGA2(162, MSB0(value));
    }
    private void setOCF_burstCount(ushort value)
    {
        writeFPGA2(163, value);
    }
    private void readOCF_data(ushort value)
    {
        writeFPGA2(164, value);
    }
    private void writeOCF_data(ushort value)
    {
        writeFPGA2(165, value);
    }
    private void setOCF_address_register(ushort value)
    {
        writeFPGA2(166, value);
    }
    private void readOCF_register(ushort value)
    {
        writeFPGA2(167, value);
    }
    private void writeOCF_register(ushort value)
    {
        writeFPGA2(168, value);
    }
    private void resetOCF(ushort value)
    {
        writeFPGA2(169, value);
    }
    private void button64_Click(object sender, EventArgs e)
    {
        byte c;
        // The address text is parsed as hex; text that is not hex makes the conversion throw.
        uint add = Convert.ToUInt32(textBoxFlashReadSingleByte.Text, 16);
         // board_tp value 4 reads through the T35 path; any other value uses the EPCS path.
         if (board_tp == 4)
         {
             c = readT35flash(add);
         }
         else
           c= readEPCS(add);
        button64.Text = c.ToString("X");
    }
    /// <summary>
    /// Writes a 32-bit value high byte first to second-bank registers 180-183.
    /// </summary>
    private void setDualConfigData(uint value)
    {
        writeFPGA2(180, MSB3(value));
        writeFPGA2(181, MSB2(value));
        writeFPGA2(182, MSB1(value));
        writeFPGA2(183, MSB0(value));
    }
    private void setDualConfigAddress(ushort value)
    {
        writeFPGA2(185, value);
    }
     
    private void readDualConfig(ushort value)
    {
        writeFPGA2(184, value);
    }
    private void writeDualConfig(ushort value)
    {
        writeFPGA2(189, value);
    }
    private void resetDualConfig(ushort value)
    {
        writeFPGA2(187, value);
    }
    private void button65_Click(object sender, EventArgs e)
    {
        ushort d;
        uint add = Convert.ToUInt32(textBoxFlashWriteSingleByteAddress.Text, 16);
         // The value is also parsed as hex and, like the address, is sent to whichever flash path
         // board_tp selects.
         d = Convert.ToUInt16(textBoxFlashWriteSingleByteValue.Text, 16);
        if(board_tp == 4)
            writeT35flash_one(add,d);
        else
            writeEPCS(add,d);
    }

    private void button66_Click(object sender, EventArgs e)
    {
		// Writes 512 consecutive addresses from 0x40000 to 0x401FF, each getting a counter value
		// that runs from 0 to 511.
		uint add = 0x00040000;
	
	ushort i = 0;
		for(;add < 0x00040200;add++)
		{
			  writeEPCS(add,i);
			  i++;
		}
	
    }
    /// <summary>
    /// Mirror of readEPCS_VendE1: the same address split, but it sends the 64 bytes in xdata with
    /// write request 0xE0.
    /// </summary>
    private void writeEPCS_VendE0(uint shiftAddress, byte[] xdata)
    {
        ushort value;
        ushort index;


        index = (ushort)(shiftAddress / 0x10000);
        value = (ushort)(shiftAddress & 0xFFFF);
        ASCOM.QHYCCD.libqhyccd.C_QHYCCDVendRequestWrite(camhandle, 0xE0, value, index, 64,xdata);

    }
    }




}
