/*
 * Sends the settings of the selected sensor over the serial port and loads them back into the
 * form. Each setting box or button builds a frame addressed to a sensor id, sends it with
 * SendData, then reads the reply through ValidateResByte or ReadDeviceResponse. Writes use
 * function 0x10 and reads use 0x04. Frames built here end in a ModbusCRC CRC16, low byte first,
 * while the button handlers pass theirs through PortDataUtil.GenerateCRC. The
 * AssignmentCurrentSensorSet overloads query each parameter and fill the boxes and ranges, and the
 * updateSet flag, tested by the write handlers, keeps such reloads from being sent back. Port
 * reads go through ReadPortData, which reports failure only through the shared timeOut field, so
 * callers test timeOut after every byte.
 */
using PointLaserUserSoftware.Controls;
using PointLaserUserSoftware.Data;
using PointLaserUserSoftware.Utils;
using ScottPlot;
using ScottPlot.Plottables;
using Sunny.UI;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

namespace PointLaserUserSoftware
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Writes 0 to register 0x000B of the selected sensor, checks the echo, then reads the
        /// registers back and shows the result in ZEROBox. Each of the three steps returns on
        /// failure, so ZEROBox and zero_value change only when the whole exchange and the final
        /// checksum succeed.
        /// </summary>
        private void uiButton6_Click(object sender, EventArgs e)
        {

            // Frame layout, as in SendCommand: sensor id, function 0x10, register address 0x000B,
            // register count 1, byte count 2, then two data bytes, here both zero.
            var queryByteData = new byte[] { 0x00, 0x10, 0x00, 0x0B, 0x00, 0x01, 0x02, 0x00, 0x00 };
            // Byte 0 is the address, taken from the selected sensor's SensorSet rather than from
            // IPBox.
            queryByteData[0] = CurrentSensorControl.SensorSet.id;

            if (!SendData(PortDataUtil.GenerateCRC(queryByteData)))
            {
                return;
            }

            // The expected echo is the first six request bytes passed through the same
            // GenerateCRC, and ValidateResByte compares the reply with it byte by byte.
            var queryResData = new byte[] { 0x00, 0x10, 0x00, 0x0B, 0x00, 0x01 };
            queryResData[0] = CurrentSensorControl.SensorSet.id;
            //先判断响应指令
            if (!ValidateResByte(PortDataUtil.GenerateCRC(queryResData)))
            {
                return;
            }

            //读取返回的值
            var queryData = new byte[] { 0x00, 0x04, 0x00, 0x0B, 0x00, 0x02 };
            queryData[0] = CurrentSensorControl.SensorSet.id;
            // Reads two registers starting at 0x000B with function 0x04, addressed to the same
            // sensor id.
            if (!SendData(PortDataUtil.GenerateCRC(queryData)))
            {
                return;
            }


            // Nine bytes are expected: id, function, a byte count, four data bytes for the two
            // registers, and two check bytes.
            var resByte = new byte[9];
            for (int i = 0; i < resByte.Length; i++)
            {
                var reByte = ReadPortData();
                // ReadPortData returns 0 on failure, and 0 is also a valid byte, so only the
                // timeOut flag tells the two apart.
                if (timeOut)
                {
                    ShowMessage("此传感器断连！");
                    return;
                }
                resByte[i] = reByte;

            }

            // A reply that fails the check is dropped without a message, and the stored zero value
            // is kept.
            if (PortDataUtil.CheckCRC(resByte))
            {
                // Only the bytes at indexes 5 and 6 are used. They are swapped before BitConverter
                // reads them, so on a little-endian machine resByte[5] is the high byte: 0x01 and
                // 0x2C give 300, which with a dividend of 100 shows as 3.0. The result is signed,
                // so 0xFF and 0xFF give -1.
                CurrentSensorControl.SensorSet.zero_value = BitConverter.ToInt16(new byte[] { resByte[6], resByte[5] }, 0);
                ZEROBox.DoubleValue = (double)CurrentSensorControl.SensorSet.zero_value / CurrentSensorControl.SensorSet.dividend;
            }
            



        }
        /// <summary>
        /// 切换边沿值下发按钮颜色
        /// </summary>
        ///
        private void YCBox_GotFocus(object sender, EventArgs e)
        {
            // Enables the edge-value send button once the box gets focus. ycBtn_Click disables it
            // again after a frame is sent.
            ycBtn.Enabled = true;
        }

        /// <summary>
        /// Writes the edge value from YCBox to the two registers at 0x0004. It then keeps or rolls
        /// back the stored yc_value, depending on the echo.
        /// </summary>
        private void ycBtn_Click(object sender, EventArgs e)
        {

            // The box value is scaled to device units by dividend and truncated toward zero by the
            // int cast: 1.257 with a dividend of 100 becomes 125.
            var val = PortDataUtil.IntToByte((int)(YCBox.DoubleValue * CurrentSensorControl.SensorSet.dividend));

            var queryByteData = new byte[] { 0x00, 0x10, 0x00, 0x04, 0x00, 0x02, 0x04, 0x00, 0x00, 0x00, 0x00 };
            queryByteData[0] = CurrentSensorControl.SensorSet.id;
            // The four bytes from IntToByte go into the data field in reverse index order, val[3]
            // first and val[0] last, filling bytes 7 to 10 after the byte count of 4.
            queryByteData[7] = val[3];
            queryByteData[8] = val[2];
            queryByteData[9] = val[1];
            queryByteData[10] = val[0];

            if (SendData(PortDataUtil.GenerateCRC(queryByteData)))
            {
                // The echo is the first six request bytes: id, function, address 0x0004 and
                // register count 2.
                var queryResData = new byte[] { 0x00, 0x10, 0x00, 0x04, 0x00, 0x02 };
                queryResData[0] = CurrentSensorControl.SensorSet.id;
                //先判断响应指令
                if (ValidateResByte(PortDataUtil.GenerateCRC(queryResData)))
                {
                    // The stored value is recomputed from the box with the same scaling used for
                    // the frame, so it matches what was sent.
                    CurrentSensorControl.SensorSet.yc_value = (int)(YCBox.DoubleValue * CurrentSensorControl.SensorSet.dividend);
                }
                else
                {
                    // When the write is rejected, the box is put back to the last value the sensor
                    // accepted.
                    YCBox.DoubleValue = (double)CurrentSensorControl.SensorSet.yc_value / CurrentSensorControl.SensorSet.dividend;
                }
                // The button is disabled after any frame that was sent, whether it was accepted or
                // not. If SendData fails, the method skips this block, so the button stays enabled
                // and the user can retry.
                ycBtn.Enabled = false;
            }
        }
        /// <summary>
        /// Writes 0 to register 0x000F. When the sensor echoes the write, it renames the sensor
        /// control, calls Sensor_Click with it, and shows the reset message.
        /// </summary>
        private void uiButton9_Click(object sender, EventArgs e)
        {

            var queryByteData = new byte[] { 0x00, 0x10, 0x00, 0x0F, 0x00, 0x01, 0x02, 0x00, 0x00 };

            queryByteData[0] = CurrentSensorControl.SensorSet.id;
            if (!SendData(PortDataUtil.GenerateCRC(queryByteData)))
            {
                return;
            }

            var queryResData = new byte[] { 0x00, 0x10, 0x00, 0x0F, 0x00, 0x01 };
            queryResData[0] = CurrentSensorControl.SensorSet.id;
            //先判断响应指令
            if (ValidateResByte(PortDataUtil.GenerateCRC(queryResData)))
            {
                // 延时200ms
                Thread.Sleep(200);
                // The 200 ms sleep before this line blocks the calling thread, which for a click
                // handler is the UI thread. The name is rebuilt from the id with the same pattern
                // ipBtn_Click uses.
                CurrentSensorControl.SensorName = CurrentSensorControl.SensorSet.id + "号传感器";

                Sensor_Click(CurrentSensorControl, true);
               
                ShowMessage("复位成功");
            }
        }

        /// <summary>
        /// 切换id下发按钮颜色
        /// </summary>
        ///
        private void IPBox_GotFocus(object sender, EventArgs e)
        {
            // Enables the id send button when the id box gets focus. ipBtn_Click disables it again
            // after a frame is sent.
            ipBtn.Enabled = true;
        }

        /// <summary>
        /// Changes the address of the selected sensor. It rejects an id already used by another
        /// sensor in the panel, then writes the new id to register 0x0010 in a frame still
        /// addressed to the old id. The control's id, name and legend are updated only after the
        /// sensor echoes the write.
        /// </summary>
        private void ipBtn_Click(object sender, EventArgs e)
        {

            //重复id检查
            foreach (SensorControl sensorControl in flowLayoutPanel1.Controls)
            {
                // The foreach casts every child of flowLayoutPanel1, so the panel must hold only
                // SensorControl items. Controls that share the current id are skipped, so sending
                // again the id the sensor already has passes the check.
                if (sensorControl.SensorSet.id != CurrentSensorControl.SensorSet.id && sensorControl.SensorSet.id == IPBox.IntValue)
                {
                    ShowMessage("当前id重复");
                    // The box is reset to the current id before returning, so a duplicate id is
                    // never sent to the sensor.
                    IPBox.IntValue = CurrentSensorControl.SensorSet.id;
                    return;
                }
            }


            // The data field takes valMsg[1] and then valMsg[0], the reverse of their index order,
            // as ycBtn_Click does with its four bytes.
            var valMsg = PortDataUtil.IntToByte(IPBox.IntValue);
            var queryByteData = new byte[] { 0x00, 0x10, 0x00, 0x10, 0x00, 0x01, 0x02, 0x00, 0x00 };

            // The frame goes to the old id because the sensor has not changed its address yet. The
            // echo below is expected from that old id too.
            queryByteData[0] = CurrentSensorControl.SensorSet.id;
            queryByteData[7] = valMsg[1];
            queryByteData[8] = valMsg[0];

            if (SendData(PortDataUtil.GenerateCRC(queryByteData)))
            {
                var queryResData = new byte[] { 0x00, 0x10, 0x00, 0x10, 0x00, 0x01 };
                queryResData[0] = CurrentSensorControl.SensorSet.id;
                //先判断响应指令
                if (ValidateResByte(PortDataUtil.GenerateCRC(queryResData)))
                {
                    // These are updated only after the echo matched, so the control's id, its name
                    // and the plot legend stay in step with the sensor's address.
                    CurrentSensorControl.SensorSet.id = (byte)IPBox.IntValue;
                    CurrentSensorControl.SensorName = CurrentSensorControl.SensorSet.id + "号传感器";
                    CurrentSensorControl.scatter.LegendText = "No." + (CurrentSensorControl.SensorSet.id).ToString();
                }
                else
                {
                    // A rejected write puts the box back to the id the sensor still answers to.
                    IPBox.IntValue = CurrentSensorControl.SensorSet.id;
                }
                ipBtn.Enabled = false;
            }

        }



        /// <summary>
        /// Returns whatever checkSensorStatusById reports for this id and changes no state.
        /// </summary>
        private bool AssignmentCheckCurrentSensorSet(byte sensorsetId)
        {
            if (!checkSensorStatusById(sensorsetId))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Loads every setting of the sensor with the given id into the form. Each combo box is
        /// filled from a handleQuery call for that id, then the numeric boxes get their ranges and
        /// values from CurrentSensorControl.SensorSet. Returns false only when no SensorSet is
        /// selected.
        /// </summary>
        private bool AssignmentCurrentSensorSet(byte sensorsetId)
        {
            if (CurrentSensorControl.SensorSet == null)
            {
                return false;
            }
            // IPBox is set first because SendCommand and SendQueryCommand take their address from
            // it, so later writes from the boxes go to this id.
            IPBox.IntValue = sensorsetId;

            // Invoke runs the block on the UI thread and waits for it, so the method can be called
            // from a worker thread and still returns only after every box is loaded. If a box
            // raises SelectedIndexChanged on these assignments, its handler sends the value back
            // unless updateSet is false, as ReadDeviceResponse arranges.
            this.Invoke(new EventHandler(delegate
            {
                GZMSBox.SelectedIndex = handleQueryGzmsParam(sensorsetId);
                CKCBBox.SelectedIndex = handleQueryCkcbParam(sensorsetId);
                JCSCBox.SelectedIndex = handleQueryJcscParam(sensorsetId);
                MNXZBox.SelectedIndex = handleQueryMnxzParam(sensorsetId);
                WBSRBox.SelectedIndex = handleQueryWbsrParam(sensorsetId);
                SCDSBox.SelectedIndex = handleQueryScdsParam(sensorsetId);
                TIMERBox.SelectedIndex = handleQueryTimeValueParam(sensorsetId);
                XSMSBox.SelectedIndex = handleQueryXsmsParam(sensorsetId);
                BCBox.SelectedIndex = handleQueryBcParam(sensorsetId);
                XPXZBox.SelectedIndex = handleQueryXpxzParam(sensorsetId);
                SCXZBox.SelectedIndex = handleQueryScxzParam(sensorsetId);
                // lc_value is used directly as an item index here. Below it also picks the
                // edge-value minimum: 5 or more gives 0.2, and anything below 5 gives 0.02.
                uiComboBox2.SelectedIndex = CurrentSensorControl.SensorSet.lc_value;
                //边沿值
                if (CurrentSensorControl.SensorSet.span <= YCBox.Minimum)
                {
                    // When the new upper bound is at or below the box's current Minimum, the
                    // minimum is replaced first, so the maximum is not set while the higher old
                    // minimum is still in place. Otherwise the maximum is raised first. Each range
                    // below uses the same order.
                    YCBox.Minimum = CurrentSensorControl.SensorSet.lc_value >= 5 ? 0.2 : 0.02;
                    YCBox.Maximum = CurrentSensorControl.SensorSet.span;

                }
                else
                {
                    YCBox.Maximum = CurrentSensorControl.SensorSet.span;
                    YCBox.Minimum = CurrentSensorControl.SensorSet.lc_value >= 5 ? 0.2 : 0.02;
                }

                //零点值
                if (CurrentSensorControl.SensorSet.endVal / 100 <= ZEROBox.Minimum)
                {
                    // startVal and endVal are divided by 100 for display, so an endVal of 5000
                    // gives a maximum of 50.
                    ZEROBox.Minimum = CurrentSensorControl.SensorSet.startVal / 100;
                    ZEROBox.Maximum = CurrentSensorControl.SensorSet.endVal / 100;

                }
                else
                {
                    ZEROBox.Maximum = CurrentSensorControl.SensorSet.endVal / 100;
                    ZEROBox.Minimum = CurrentSensorControl.SensorSet.startVal / 100;
                }



                //上限值
                if (CurrentSensorControl.SensorSet.endVal / 100 <= UPLIMITBox.Minimum)
                {
                    UPLIMITBox.Minimum = CurrentSensorControl.SensorSet.startVal / 100;
                    UPLIMITBox.Maximum = CurrentSensorControl.SensorSet.endVal / 100;

                }
                else
                {
                    UPLIMITBox.Maximum = CurrentSensorControl.SensorSet.endVal / 100;
                    UPLIMITBox.Minimum = CurrentSensorControl.SensorSet.startVal / 100;
                }
                //下限值
                if (CurrentSensorControl.SensorSet.endVal / 100 <= LOWERLIMITBox.Minimum)
                {
                    LOWERLIMITBox.Minimum = CurrentSensorControl.SensorSet.startVal / 100;
                    LOWERLIMITBox.Maximum = CurrentSensorControl.SensorSet.endVal / 100;

                }
                else
                {
                    LOWERLIMITBox.Maximum = CurrentSensorControl.SensorSet.endVal / 100;
                    LOWERLIMITBox.Minimum = CurrentSensorControl.SensorSet.startVal / 100;
                }
                // The four values are written only after all bounds and RangeSet, so they are set
                // against this sensor's ranges rather than the previous sensor's.
                RangeSet();
                // Stored values are in device units, and dividing by dividend gives the display
                // value: yc_value 125 with a dividend of 100 shows as 1.25. The cast to double
                // keeps the fraction.
                YCBox.DoubleValue = (double)CurrentSensorControl.SensorSet.yc_value / CurrentSensorControl.SensorSet.dividend;
                ZEROBox.DoubleValue = (double)CurrentSensorControl.SensorSet.zero_value / CurrentSensorControl.SensorSet.dividend;
                UPLIMITBox.DoubleValue = (double)CurrentSensorControl.SensorSet.up_limit_value / CurrentSensorControl.SensorSet.dividend;
                LOWERLIMITBox.DoubleValue = (double)CurrentSensorControl.SensorSet.lower_limit_value / CurrentSensorControl.SensorSet.dividend;
            }));
               

            return true;
        }

        /// <summary>
        /// Reloads the form for the selected sensor, using the id held in its SensorSet.
        /// </summary>
        private void AssignmentCurrentSensorSet()
        {

            if (CurrentSensorControl.SensorSet == null)
            {
                return;
            }
            // Like the overload that takes an id, this one puts the id into IPBox. Unlike it, this
            // one clears every setting box when the sensor does not respond.
            IPBox.IntValue = CurrentSensorControl.SensorSet.id;

            if (!checkSensorStatusById((byte)IPBox.IntValue))
            {
                // Marks the control as offline. With no reply there is nothing to load, so the
                // combo boxes show no selection instead of the last sensor's values.
                CurrentSensorControl.Status = false;
                GZMSBox.SelectedIndex = -1;
                CKCBBox.SelectedIndex = -1;
                JCSCBox.SelectedIndex = -1;
                MNXZBox.SelectedIndex = -1;
                WBSRBox.SelectedIndex = -1;
                SCDSBox.SelectedIndex = -1;
                TIMERBox.SelectedIndex = -1;
                BCBox.SelectedIndex = -1;
                XPXZBox.SelectedIndex = -1;
                SCXZBox.SelectedIndex = -1;
                XSMSBox.SelectedIndex =  -1;
                return;
            }

      
            // Runs the same loading sequence as the overload that takes an id, but every query is
            // addressed through IPBox.IntValue, which was just set from SensorSet.id.
            this.Invoke(new EventHandler(delegate
            {

                GZMSBox.SelectedIndex = handleQueryGzmsParam(IPBox.IntValue);
                CKCBBox.SelectedIndex = handleQueryCkcbParam(IPBox.IntValue);
                JCSCBox.SelectedIndex = handleQueryJcscParam(IPBox.IntValue);
                MNXZBox.SelectedIndex = handleQueryMnxzParam(IPBox.IntValue);
                WBSRBox.SelectedIndex = handleQueryWbsrParam(IPBox.IntValue);
                SCDSBox.SelectedIndex = handleQueryScdsParam(IPBox.IntValue);
                TIMERBox.SelectedIndex = handleQueryTimeValueParam(IPBox.IntValue);
                XSMSBox.SelectedIndex = handleQueryXsmsParam(IPBox.IntValue);
                BCBox.SelectedIndex = handleQueryBcParam(IPBox.IntValue);
                XPXZBox.SelectedIndex = handleQueryXpxzParam(IPBox.IntValue);
                SCXZBox.SelectedIndex = handleQueryScxzParam(IPBox.IntValue);
                uiComboBox2.SelectedIndex = CurrentSensorControl.SensorSet.lc_value;
                //边沿值
                if (CurrentSensorControl.SensorSet.span <= YCBox.Minimum)
                {
                    YCBox.Minimum = CurrentSensorControl.SensorSet.lc_value >= 5 ? 0.2 : 0.02;
                        YCBox.Maximum = CurrentSensorControl.SensorSet.span;

                }
                else
                {
                    YCBox.Maximum = CurrentSensorControl.SensorSet.span;
                    YCBox.Minimum = CurrentSensorControl.SensorSet.lc_value >= 5 ? 0.2 : 0.02;
                }

                    //零点值
                    if (CurrentSensorControl.SensorSet.endVal / 100 <= ZEROBox.Minimum)
                    {
                        ZEROBox.Minimum = CurrentSensorControl.SensorSet.startVal / 100;
                        ZEROBox.Maximum = CurrentSensorControl.SensorSet.endVal / 100;

                    }
                    else
                    {
                        ZEROBox.Maximum = CurrentSensorControl.SensorSet.endVal / 100;
                        ZEROBox.Minimum = CurrentSensorControl.SensorSet.startVal / 100;
                    }



                    //上限值
                    if (CurrentSensorControl.SensorSet.endVal / 100 <= UPLIMITBox.Minimum)
                    {
                        UPLIMITBox.Minimum = CurrentSensorControl.SensorSet.startVal / 100;
                        UPLIMITBox.Maximum = CurrentSensorControl.SensorSet.endVal / 100;

                    }
                    else
                    {
                        UPLIMITBox.Maximum = CurrentSensorControl.SensorSet.endVal / 100;
                        UPLIMITBox.Minimum = CurrentSensorControl.SensorSet.startVal / 100;
                    }
                    //下限值
                    if (CurrentSensorControl.SensorSet.endVal / 100 <= LOWERLIMITBox.Minimum)
                    {
                        LOWERLIMITBox.Minimum = CurrentSensorControl.SensorSet.startVal / 100;
                        LOWERLIMITBox.Maximum = CurrentSensorControl.SensorSet.endVal / 100;

                    }
                    else
                    {
                        LOWERLIMITBox.Maximum = CurrentSensorControl.SensorSet.endVal / 100;
                        LOWERLIMITBox.Minimum = CurrentSensorControl.SensorSet.startVal / 100;
                    }
                // As in the other overload, the values follow the bounds, so they are placed
                // within this sensor's ranges.
                RangeSet();
                YCBox.DoubleValue = (double)CurrentSensorControl.SensorSet.yc_value / CurrentSensorControl.SensorSet.dividend;
                ZEROBox.DoubleValue = (double)CurrentSensorControl.SensorSet.zero_value / CurrentSensorControl.SensorSet.dividend;
                UPLIMITBox.DoubleValue = (double)CurrentSensorControl.SensorSet.up_limit_value / CurrentSensorControl.SensorSet.dividend;
                LOWERLIMITBox.DoubleValue = (double)CurrentSensorControl.SensorSet.lower_limit_value / CurrentSensorControl.SensorSet.dividend;
            }));
               
        }






        /// <summary>
        /// 发送指令
        /// </summary>
        /// <param name="registerAddr">寄存器地址</param>
        /// <param name="registerCount">寄存器数量</param>
        /// <param name="byteCount">字节数</param>
        /// <param name="value">数据</param>
        /// <param name="oldCrc">原始数据</param>
        /// <returns></returns>
        private bool SendCommand(byte registerAddr, byte registerCount, byte byteCount, byte[] value, int oldCrc)
        {
            // Builds a write frame for the sensor whose id is in IPBox, which is cast to a byte.
            // That is not necessarily the id of CurrentSensorControl.
            List<byte> command = new List<byte>();
            command.Add((byte)IPBox.IntValue);
            command.Add(0x10); // 功能码
            command.Add(0x00); // 地址高位
            command.Add(registerAddr); // 地址低位
            command.Add(0x00); // 寄存器数量高位
            command.Add(registerCount); // 寄存器数量低位
            command.Add(byteCount); // 字节数

            // A null or empty value adds no data bytes, but byteCount is still written as given.
            if (value != null && value.Length > 0)
            {
                command.AddRange(value); // 数据字段
            }
            byte[] commandBytes = command.ToArray();
            // The CRC16 covers every byte before it and is appended low byte first. For example,
            // SendCommand(1, 1, 2, {0x00, 0x01}) for id 3 yields 03 10 00 01 00 01 02 00 01 and
            // then the two check bytes, 11 bytes in all.
            ushort crc = ModbusCRC.CalculateCRC16(commandBytes);
            byte[] fullCommand = new byte[commandBytes.Length + 2];
            Array.Copy(commandBytes, fullCommand, commandBytes.Length);
            fullCommand[commandBytes.Length] = (byte)(crc & 0xFF); // CRC 低位
            fullCommand[commandBytes.Length + 1] = (byte)(crc >> 8); // CRC 高位

            return SendData(fullCommand);
        }
        /// <summary>
        /// 读取设备回复
        /// </summary>
        private byte[] ReadDeviceResponse(int length = 8)
        {
            // Bytes that are never read stay 0. The default length of 8 fits an echo of id,
            // function, two address bytes, two count bytes and two check bytes. Only byte 1 is
            // inspected before returning.
            byte[] resByte = new byte[length];
            this.Invoke(new EventHandler(delegate
            {
                // A timeout returns from the delegate only, leaving the rest of resByte as zeros.
                // A reply that stopped before byte 1 therefore reads as function 0 and shows the
                // disconnect message.
                for (int i = 0; i <resByte.Length; i++)
                {
                    var reByte = ReadPortData();
                    if (timeOut)
                        return;
                    resByte[i] = reByte;

                }
            }));
            // A write is taken only when its echo carries function 0x10. Otherwise the sensor kept
            // its old setting, so the error is shown and the boxes are loaded from it again, without
            // writing.
            if (resByte[1] != 0x10)
            {
                ShowMessage(resByte[1] == 0 ? "此传感器断连！" : "设置失败,请重新设置！");
                // The flag is cleared only for the reload and is then set to true, whatever value
                // it held before.
                updateSet = false;
                AssignmentCurrentSensorSet();
                updateSet = true;
            }

            return resByte;
        }
        /// <summary>
        /// 查询寄存器
        /// </summary>
        /// <param name="registerAddr">查询的寄存器，0x00 ~ 0x10</param>
        /// <param name="registerCount">寄存器数量</param>
        /// <returns></returns>
        public bool SendQueryCommand(byte registerAddr, byte registerCount)
        {
            // Builds an 8-byte read frame with function 0x04 for the sensor in IPBox: id,
            // function, two address bytes, two count bytes, and the CRC16 low byte first. The
            // reply is not read here, so the caller must read it from the port.
            List<byte> command = new List<byte>();
            command.Add((byte)IPBox.IntValue);
            command.Add(0x04);
            command.Add(0x00); // 地址高位
            command.Add(registerAddr); // 地址低位
            command.Add(0x00); // 寄存器数量高位
            command.Add(registerCount); // 寄存器数量低位

            byte[] commandBytes = command.ToArray();
            ushort crc = ModbusCRC.CalculateCRC16(commandBytes);
            byte[] fullCommand = new byte[commandBytes.Length + 2];
            Array.Copy(commandBytes, fullCommand, commandBytes.Length);
            fullCommand[commandBytes.Length] = (byte)(crc & 0xFF); // CRC 低位
            fullCommand[commandBytes.Length + 1] = (byte)(crc >> 8); // CRC 高位
            return SendData(fullCommand);
        }

        /// <summary>
        /// Builds the same frame as SendQueryCommand, but addressed to sensorId, so a sensor other
        /// than the one in IPBox can be queried without changing the form.
        /// </summary>
        public bool SendQueryCommandById(byte registerAddr, byte registerCount, byte sensorId)
        {
            List<byte> command = new List<byte>();
            command.Add(sensorId);
            command.Add(0x04);
            command.Add(0x00); // 地址高位
            command.Add(registerAddr); // 地址低位
            command.Add(0x00); // 寄存器数量高位
            command.Add(registerCount); // 寄存器数量低位

            byte[] commandBytes = command.ToArray();
            ushort crc = ModbusCRC.CalculateCRC16(commandBytes);
            byte[] fullCommand = new byte[commandBytes.Length + 2];
            Array.Copy(commandBytes, fullCommand, commandBytes.Length);
            fullCommand[commandBytes.Length] = (byte)(crc & 0xFF); // CRC 低位
            fullCommand[commandBytes.Length + 1] = (byte)(crc >> 8); // CRC 高位
            return SendData(fullCommand);
        }

        /// <summary>
        /// 光照模式下发
        /// </summary>
        private void GZMSBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Every write handler below first checks that a sensor is selected and that updateSet
            // is true. Loads done with updateSet false therefore never reach the port.
            if (CurrentSensorControl.SensorSet == null)
            {
                return;
            }

            if (!updateSet)
            {
                return;
            }
            // The register value is chosen by the item text, not by its index, so renaming an item
            // makes the switch fall to default and send nothing. Here standard mode writes 1,
            // high-speed mode 2 and high-precision mode 0 to register 1.
            switch (GZMSBox.SelectedItem as string)
            {
                case "标准模式":
                    if (SendCommand(1, 1, 2, new byte[] { 0x00, 0x01 }, 26177))
                    {
                        // When the write is refused, ReadDeviceResponse reloads the boxes itself,
                        // so its result is not used here.
                        ReadDeviceResponse();
                        
                    }else
                        return;
                    break;
                case "高速模式":
                    if (SendCommand(1, 1, 2, new byte[] { 0x00, 0x02 }, 9792))
                    {
                        ReadDeviceResponse();
                    }else
                       return;
                    break;
                case "高精度模式":
                    if (SendCommand(1, 1, 2, new byte[] { 0x00, 0x00 }, 42881))
                    {
                        ReadDeviceResponse();
                    }
                    else
                        return;
                    break;
                default:
                    return;
            }

        }

        /// <summary>
        /// 常开常闭选择
        /// </summary>
        private void CKCBBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (CurrentSensorControl.SensorSet == null)
            {
                return;
            }

            if (!updateSet)
            {
                return;
            }
            // Normally open writes 0 and normally closed writes 1 to register 2. Any other text
            // sends nothing.
            switch (CKCBBox.SelectedItem as string)
            {
                case "常开":
                    if (SendCommand(2, 1, 2, new byte[] { 0x00, 0x00 }, 42930))
                    {
                        ReadDeviceResponse();
                    }
                    else
                        return; break;

                case "常闭":
                    if (SendCommand(2, 1, 2, new byte[] { 0x00, 0x01 }, 26226))
                    {
                        ReadDeviceResponse();
                    }
                    else
                        return; break;

                default:
                    return;
            }

        }

        /// <summary>
        /// 检测输出选择
        /// </summary>
        private void JCSCBox_SelectedIndexChanged(object sender, EventArgs e)
        {


            if (CurrentSensorControl.SensorSet == null)
            {
                return;
            }

            if (!updateSet)
            {
                return;
            }
            // Writes 0 to 3 to register 3, in the order the four detection choices are listed.
            switch (JCSCBox.SelectedItem as string)
            {
                case "通常检测":
                    if (SendCommand(3, 1, 2, new byte[] { 0x00, 0x00 }, 42595))
                    {
                        ReadDeviceResponse();
                    }
                    else
                        return;
                    break;
                case "一点教导":

                    if (SendCommand(3, 1, 2, new byte[] { 0x00, 0x01 }, 26531))
                    {
                        ReadDeviceResponse();
                    }
                    else
                        return;
                    break;

                case "二点教导":
                    if (SendCommand(3, 1, 2, new byte[] { 0x00, 0x02 }, 10147))
                    {
                        ReadDeviceResponse();
                    }
                    else
                        return;
                    break;

                case "三点教导":
                    if (SendCommand(3, 1, 2, new byte[] { 0x00, 0x03 }, 58978))
                    {
                        ReadDeviceResponse();
                    }
                    else
                        return;
                    break;

                default:
                    return;
            }
        }

        /// <summary>
        ///  外部输入模式选择
        /// </summary>
        private void WBSRBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (CurrentSensorControl.SensorSet == null)
            {
                return;
            }

            if (!updateSet)
            {
                return;
            }
            // Register 5 takes 0 to 3 for no input, zeroing, teaching and laser stop.
            switch (WBSRBox.SelectedItem as string)
            {
                case "无输入":
                    if (SendCommand(5, 1, 2, new byte[] { 0x00, 0x00 }, 42501))
                    {
                        ReadDeviceResponse();
                    }
                    else
                        return;
                    break;
                case "调零":

                    if (SendCommand(5, 1, 2, new byte[] { 0x00, 0x01 }, 26565))
                    {
                        ReadDeviceResponse();
                    }
                    else
                        return;
                    break;

                case "教导":
                    if (SendCommand(5, 1, 2, new byte[] { 0x00, 0x02 }, 10180))
                    {
                        ReadDeviceResponse();
                    }
                    else
                        return;
                    break;

                case "停止激光":
                    if (SendCommand(5, 1, 2, new byte[] { 0x00, 0x03 }, 58935))
                    {
                        ReadDeviceResponse();
                    }
                    else
                        return;

                    break;

                default:
                    return;

            }
        }

        /// <summary>
        /// 输出定时模式
        /// </summary>
        private void SCDSBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (CurrentSensorControl.SensorSet == null)
            {
                return;
            }

            if (!updateSet)
            {
                return;
            }

            // Register 6 takes 0 to 3 for no timer, one-shot timer, output extension and delayed
            // output.
            switch (SCDSBox.SelectedItem as string)
            {
                case "无定时":
                    if (SendCommand(6, 1, 2, new byte[] { 0x00, 0x00 }, 42550))
                    {
                        ReadDeviceResponse();
                    }
                    else
                        return;
                    break;

                case "单次定时":
                    if (SendCommand(6, 1, 2, new byte[] { 0x00, 0x01 }, 26614))
                    {
                        ReadDeviceResponse();
                    }
                    else
                        return;
                    break;

                case "输出延长":
                    if (SendCommand(6, 1, 2, new byte[] { 0x00, 0x02 }, 10231))
                    {
                        ReadDeviceResponse();
                    }
                    else
                        return;
                    break;

                case "延迟输出":
                    if (SendCommand(6, 1, 2, new byte[] { 0x00, 0x03 }, 58935))
                    {
                        ReadDeviceResponse();
                    }
                    else
                        return;
                    break;

                default:
                    return;
            }


        }

        /// <summary>
        /// 输出延时时间
        /// </summary>
        private void TIMERBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (CurrentSensorControl.SensorSet == null)
            {
                return;
            }

            if (!updateSet)
            {
                return;
            }
            // Register 7 takes 0 to 8, one value per listed time from 5 ms to 5000 ms. The value
            // is the position in this list, not the number of milliseconds.
            switch (TIMERBox.SelectedItem as string)
            {
                case "5ms":
                    if (SendCommand(7, 1, 2, new byte[] { 0x00, 0x00 }, 42776))
                    {
                        ReadDeviceResponse();
                    }
                    else
                        return; break;

                case "10ms":
                    if (SendCommand(7, 1, 2, new byte[] { 0x00, 0x01 }, 26392))
                    {
                        ReadDeviceResponse();
                    }
                    else
                        return; break;

                case "25ms":
                    if (SendCommand(7, 1, 2, new byte[] { 0x00, 0x02 }, 42776))
                    {
                        ReadDeviceResponse();
                    }
                    else
                        return; break;

                case "50ms":
                    if (SendCommand(7, 1, 2, new byte[] { 0x00, 0x03 }, 42776))
                    {
                        ReadDeviceResponse();
                    }
                    else
                        return; break;

                case "100ms":
                    if (SendCommand(7, 1, 2, new byte[] { 0x00, 0x04 }, 42776))
                    {
                        ReadDeviceResponse();
                    }
                    else
                        return; break;

                case "250ms":
                    if (SendCommand(7, 1, 2, new byte[] { 0x00, 0x05 }, 42776))
                    {
                        ReadDeviceResponse();
                    }
                    else
                        return; break;

                case "500ms":
                    if (SendCommand(7, 1, 2, new byte[] { 0x00, 0x06 }, 42776))
                    {
                        ReadDeviceResponse();
                    }
                    else
                        return; break;

                case "1000ms":
                    if (SendCommand(7, 1, 2, new byte[] { 0x00, 0x07 }, 42776))
                    {
                        ReadDeviceResponse();
                    }
                    else
                        return; break;
                case "5000ms":
                    if (SendCommand(7, 1, 2, new byte[] { 0x00, 0x08 }, 42776))
                    {
                        ReadDeviceResponse();
                    }
                    else
                        return; break;

                default:
                    return;
            }
        }

        /// <summary>
        /// 输出形式
        /// </summary>
        private void XSMSBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (CurrentSensorControl.SensorSet == null)
            {
                return;
            }

            if (!updateSet)
            {
                return;
            }

            // Register 8 takes 0 to 3 for standard, reverse, offset and distance. Unlike the other
            // handlers, default breaks instead of returning. The zero-point update below still
            // acts only on offset or distance.
            switch (XSMSBox.SelectedItem as string)
            {
                case "标准":
                    if (SendCommand(8, 1, 2, new byte[] { 0x00, 0x00 }, 42776))
                    {
                        ReadDeviceResponse();
                    }
                    else
                        return; break;

                case "反转":
                    if (SendCommand(8, 1, 2, new byte[] { 0x00, 0x01 }, 26328))
                    {
                        ReadDeviceResponse();
                    }
                    else
                        return; break;

                case "偏移":
                    if (SendCommand(8, 1, 2, new byte[] { 0x00, 0x02 }, 9945))
                    {
                        ReadDeviceResponse();
                    }
                    else
                        return; break;

                case "距离":
                    if (SendCommand(8, 1, 2, new byte[] { 0x00, 0x03 }, 42776))
                    {
                        ReadDeviceResponse();
                    }
                    else
                        return; break;

                default:
                    break;

            }
            if (XSMSBox.SelectedItem != null)
            {
                if (XSMSBox.SelectedItem.ToString() == "偏移" || XSMSBox.SelectedItem.ToString() == "距离")
                {
                    // For offset and distance, the zero point is set to the middle of the range in
                    // display units: startVal 1000 and endVal 5000 give 6000 / 200 = 30. Only the
                    // local zero_value is updated, and no frame is sent for it here.
                    ZEROBox.DoubleValue = (CurrentSensorControl.SensorSet.startVal + CurrentSensorControl.SensorSet.endVal) / 200;
                    CurrentSensorControl.SensorSet.zero_value = (int)(ZEROBox.DoubleValue * CurrentSensorControl.SensorSet.dividend);
                }
            }
        }

        /// <summary>
        /// 保持功能设置
        /// </summary>
        private void BCBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (CurrentSensorControl.SensorSet == null)
            {
                return;
            }

            if (!updateSet)
            {
                return;
            }

            // Register 9 takes 0 for off, 1 for on and 3 for hold, so the values are not the item
            // positions.
            switch (BCBox.SelectedItem as string)
            {
                case "超距关":
                    if (SendCommand(9, 1, 2, new byte[] { 0x00, 0x00 }, 42697))
                    {
                        ReadDeviceResponse();
                    }
                    else
                        return; break;

                case "超距开":
                    if (SendCommand(9, 1, 2, new byte[] { 0x00, 0x01 }, 26377))
                    {
                        ReadDeviceResponse();
                    }
                    else
                        return; break;

                case "超距保持":
                    if (SendCommand(9, 1, 2, new byte[] { 0x00, 0x03 }, 9992))
                    {
                        ReadDeviceResponse();
                    }
                    else
                        return; break;

                default:
                    return;
            }
        }

        /// <summary>
        /// 显示配置-显屏显示熄灭设置
        /// </summary>
        private void XPXZBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (CurrentSensorControl.SensorSet == null)
            {
                return;
            }

            if (!updateSet)
            {
                return;
            }

            // Register 10 takes 0 for always on and 1 for timed screen off.
            switch (XPXZBox.SelectedItem as string)
            {
                case "常亮":
                    if (SendCommand(10, 1, 2, new byte[] { 0x00, 0x00 }, 42746))
                    {
                        ReadDeviceResponse();
                    }
                    else
                        return; break;

                case "定时熄屏":
                    if (SendCommand(10, 1, 2, new byte[] { 0x00, 0x01 }, 26426))
                    {
                        ReadDeviceResponse();
                    }
                    else
                        return; break;

                default:
                    return;
            }
        }

        /// <summary>
        /// 显示配置-数值显示选择
        /// </summary>
        private void SCXZBox_SelectedIndexChanged(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// 验证串口
        /// </summary>
        /// <returns></returns>
        private bool ValidateSerialPort()
        {
            // A missing or closed port shows a prompt and stops the caller's exchange before any
            // byte is written.
            if (serialPort == null || !serialPort.IsOpen)
            {
                ShowMessage("请连接串口！");
                return false;

            }

            return true;
        }

        /// <summary>
        /// 发送数据
        /// </summary>
        /// <param name="data"></param>
        private bool SendData(byte[] data)
        {

            // Returns false only when the port check fails. A successful Write returns true
            // without waiting for any reply.
            if (!ValidateSerialPort())
            {
                return false;
            }

            // This clears whatever was waiting in the input buffer before the command goes out, so
            // the reply is kept whole. That includes bytes left over from an earlier reply that was
            // cut short by a mismatch or a timeout.
            serialPort.DiscardInBuffer();
            serialPort.Write(data, 0, data.Length);
            return true;
        }

        /// <summary>
        /// 读取串口数据
        /// </summary>
        /// <returns></returns>
        private byte ReadPortData()
        {
            byte val;
            try
            {
                // timeOut is reset before every read, so it describes only the latest byte, and
                // callers must test it right after each call.
                timeOut = false;
                // ReadByte waits up to the port's ReadTimeout and throws TimeoutException when
                // nothing arrives in that time.
                val = (byte)serialPort.ReadByte();
            }
            catch (TimeoutException)
            {
                timeOut = true;
                return 0;
            }
            catch (Exception ex)
            {
                // 处理其他潜在的异常，例如 IOException 等
                Console.WriteLine("An error occurred: " + ex.Message);
                // Any other error, such as an IOException from the port, is treated as a timeout
                // and also stops the run through run and RunToControl(true).
                timeOut = true;
                run = false;
                RunToControl(true);
                return 0;
            }

            return val;
        }
        private void ShowMessage(String txt)
        {
            // BeginInvoke queues the message box on the UI thread and returns at once. The caller
            // carries on, so the message may appear after later code has run, and several failures
            // in a row queue several boxes.
            this.BeginInvoke((MethodInvoker)(() =>
            {
                MessageBox.Show(txt);
            }));
        }

        /// <summary>
        /// 验证返回值
        /// </summary>
        /// <returns></returns>
        private bool ValidateResByte(byte[] data)
        {
            // Reads exactly as many bytes as the expected frame holds and stops at the first byte
            // that differs.
            var val = new byte[data.Length];
            for (int i = 0; i < data.Length; i++)
            {
                var reByte = ReadPortData();
                if (timeOut)
                {
                    ShowMessage("此传感器断连！");
                    return false;
                }
                val[i] = reByte;

                // The differing byte picks the message: 0x66 means out of range, 0x55 means the
                // sensor is in its menu, 0x88 means a mode conflict, 0x77 means invalid data, and
                // anything else is a general failure. Bytes after it are not read, and the next
                // SendData discards whatever is still waiting.
                if (reByte != data[i])
                {
                    switch (reByte)
                    {
                        case 0x66: ShowMessage("设定值超出范围，请重新设置！"); break;
                        case 0x55: ShowMessage("传感器处于菜单界面，请退出后再进行设置！"); break;
                        case 0x88: ShowMessage("与其他模式冲突，请重新设置！"); break;
                        case 0x77: ShowMessage("出现无效数据,请重新设置！"); break;
                        default: ShowMessage("设置失败,请重新设置！"); break;
                    }
                    return false;
                }
            }
            return true;
        }

        private void uiButton11_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // Disposes the designer's components only on an explicit dispose, then lets the base
            // Form release the window.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
