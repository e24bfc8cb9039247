/*
 * Reads and edits a dBASE-style table file in place. Open parses the fixed header and the field
 * descriptors into dbstr and dbf, and keeps the FileStream open for every later call. The current
 * row in dbstr drives GetField and SetField, which resolve a field name to a column and seek to
 * ldb + lrd * row + field offset. AppendRow, DeleteRow and DeleteAll move the bytes after the
 * record area, rewrite the record count at offset 4 and resize the file. Open must succeed before
 * any other call, and Close releases the stream.
 */
using System;
using System.Text;
using System.IO;

namespace JalveFen
{
    internal class DbfUtils
    {
        public struct DBFstr
        {
            public Byte DBF3; //版本
            public Byte date_n; //最后修改的时间,年、月、日格式的一个字节
            public Byte date_y;
            public Byte date_r;
            public int reCord; //文件中纪录的条数
            public int fild_num; //字段的数量
            public short ldb; //第一纪录的偏移
            public short lrd; //每一纪录的长度
            public int nCurRow; //指示当前的行
            public int nCurCol; //指示当前的列
        }

        public struct DBF
        {
            public Byte[] name;   //项目名称
            public Byte type;     //项目类型
            public int addr;     //项目在DBF文件的位置
            public Byte width;    //项目的宽度
            public Byte deC;      //项目小数点后的位数
        }

        public DBFstr dbstr;
        /// <summary>
        /// Holds at most 256 field descriptors. A header announcing more fields makes Open index
        /// past the end, and Open catches the resulting exception and returns false.
        /// </summary>
        public DBF[] dbf = new DBF[256];

        /// <summary>
        /// Opened read-write by Open and shared by every later read, write and resize until Close.
        /// </summary>
        private FileStream file;

        /// <summary>
        /// 打开DBF数据库
        /// </summary>
        public Boolean Open(String path)
        {
            if (!File.Exists(path))
            {
                return false;
            }

            //打开文件
            try
            {
                // Write access is needed because SetField, AppendRow and the delete methods write
                // through this same stream. A locked or read-only file makes the constructor
                // throw, and Open then returns false.
                file = new FileStream(path, FileMode.Open, FileAccess.ReadWrite);

                /******读取数据库的基本信息**************************************/
                #region 细节
                file.Seek(0, SeekOrigin.Begin);                    //数据的偏移为0
                dbstr.DBF3 = (Byte)file.ReadByte();                //读取版本信息

                dbstr.date_n = (Byte)file.ReadByte();              //读取日期成员并以格式储存
                dbstr.date_y = (Byte)file.ReadByte();
                dbstr.date_r = (Byte)file.ReadByte();

                Byte[] bytes = new Byte[4];
                for (int i = 0; i < 4; i++)                      //读取纪录条数(4个Byte)
                {
                    bytes[i] = (Byte)file.ReadByte();
                }
                int l;
                // The record count is little-endian in bytes 4 to 7, e.g. bytes 03 01 00 00 give 3
                // + 1 * 256 = 259.
                l = bytes[0] + bytes[1] * 256 + bytes[2] * 256 * 256 + bytes[3] * 256 * 256 * 256;
                dbstr.reCord = l;

                for (int i = 0; i < 4; i++)
                {
                    bytes[i] = (Byte)file.ReadByte();
                }
                // Bytes 8 and 9 hold the first-record offset and bytes 10 and 11 the record
                // length, both little-endian.
                l = bytes[0] + bytes[1] * 256;                   //读取第一纪录的偏移
                dbstr.ldb = (Int16)(l);
                // The field count is derived from the first-record offset, not counted from the
                // descriptors, e.g. ldb = 424 gives (424 - 296) / 32 = 4 fields.
                dbstr.fild_num = (dbstr.ldb - 263 - 1 - 32) / 32; //计算字段的数量
                l = bytes[2] + bytes[3] * 256;
                dbstr.lrd = (Int16)(l);                         //读取每一纪录的宽度

                Byte[] temp = new Byte[18];                      //储存读取的字段信息
                for (int i = 0; i < dbstr.fild_num; i++)
                {
                    // Each descriptor is 32 bytes long and the first starts at offset 32; only its
                    // first 18 bytes are used.
                    file.Seek(32 + 32 * i, SeekOrigin.Begin);

                    for (int j = 0; j < 18; j++)
                    {
                        temp[j] = (Byte)file.ReadByte();
                    }

                    dbf[i].name = new Byte[12];
                    // The name fills 11 bytes, and the 12th array slot stays zero so ByteToString
                    // always finds a terminator.
                    Array.Copy(temp, dbf[i].name, 11);

                    dbf[i].type = temp[11];

                    // This is the field's offset inside a record, little-endian from descriptor
                    // bytes 12 and 13; both field readers and writers add it to the record start.
                    dbf[i].addr = temp[12] + temp[13] * 256;

                    // The width is one byte, 0 to 255, which always fits the 256-byte buffer in
                    // ReadFieldValve.
                    dbf[i].width = temp[16];
                    dbf[i].deC = temp[17];
                #endregion
                }
            }
            catch (Exception)// 找不到DBF文件或其他错误
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// 关闭DBF数据库
        /// </summary>
        public void Close()
        {
            // The file field is only assigned inside Open, so calling this before Open throws.
            file.Close();
        }

        /// <summary>
        /// 移动到第一行第一列
        /// </summary>
        public void MoveFirst()
        {
            dbstr.nCurRow = 0;
            dbstr.nCurCol = 0;
        }

        /// <summary>
        /// 判断是否到达记录的结尾
        /// </summary>
        public Boolean IsEOF()
        {
            // True once the cursor passes the last record, so with zero records it is already true
            // right after MoveFirst.
            if (dbstr.nCurRow > dbstr.reCord - 1)
                return true;
            else
                return false;
        }

        /// <summary>
        /// 从当前列移动到下一行
        /// </summary>
        public void MoveNext()
        {
            dbstr.nCurRow++;
            dbstr.nCurCol = 0;
        }

        /// <summary>
        /// 得到当前行当前列的数据
        /// </summary>
        public Boolean GetField(String sFiledName, ref String sVal)
        {
            // FindFieldName uppercases the requested name but not the stored one, so a match needs
            // the descriptor name itself to be uppercase.
            int column = FindFieldName(sFiledName);
            if (column == -1) return false;

            // Returns false when the name is unknown or the cursor is at or past the last record.
            return ReadFieldValve(dbstr.nCurRow, column, ref sVal);
        }

        /// <summary>
        /// 将字符值sVal写入到当前行当前列中去
        /// </summary>
        public Boolean SetField(String sFiledName, String sVal)
        {
            int column = FindFieldName(sFiledName);
            if (column == -1) return false;

            // Writes into the cursor row; after AppendRow the cursor already points at the new
            // row, so SetField fills that row.
            return ModifyFieldValve(dbstr.nCurRow, column, sVal);
        }

        /// <summary>
        /// 添加一行
        /// </summary>
        public void AppendRow()
        {
            long flen = file.Length;
            // Seeks to the position just after the last record; whatever follows the records there
            // is read and pushed back by one record length.
            file.Seek(dbstr.ldb + dbstr.lrd * dbstr.reCord, SeekOrigin.Begin);
            long lcount = file.Length - (dbstr.ldb + dbstr.lrd * dbstr.reCord);
            // The buffer holds lrd zero bytes followed by the trailing bytes, so writing it at the
            // end of the records inserts an empty record and moves the tail. Example: ldb 424, lrd
            // 50, 3 records and length 575 give lcount 1 and a 51-byte write at 574, for a length
            // of 625.
            Byte[] temp = new Byte[lcount + dbstr.lrd];
            for (int i = 0; i < temp.Length; i++)
            {
                temp[i] = Convert.ToByte('\0');
            }
            file.Read(temp, dbstr.lrd, (int)lcount);
            file.Seek(dbstr.ldb + dbstr.lrd * dbstr.reCord, SeekOrigin.Begin);
            file.Write(temp, 0, temp.Length);
            flen += dbstr.lrd;
            dbstr.reCord++;

            Byte[] bytes = new Byte[4];
            bytes[0] = (Byte)((dbstr.reCord >> 0) & 0xFF);
            bytes[1] = (Byte)((dbstr.reCord >> 8) & 0xFF);
            bytes[2] = (Byte)((dbstr.reCord >> 16) & 0xFF);
            bytes[3] = (Byte)((dbstr.reCord >> 24) & 0xFF);
            // Rewrites the count at offset 4 so the header agrees with the new number of rows.
            file.Seek(4, SeekOrigin.Begin);
            file.Write(bytes, 0, 4);
            // Uses the length computed before the write, which is the original length plus one
            // record.
            file.SetLength(flen);
            dbstr.nCurRow = dbstr.reCord - 1;
        }

        // 删除一行
        public void DeleteRow(int nRowIndex)
        {
            // An out-of-range index returns without touching the file.
            if (nRowIndex < 0 || nRowIndex >= dbstr.reCord)
                return;

            long flen = file.Length - dbstr.lrd;
            // fpos counts the bytes from the start of the next record to end of file, which are
            // moved back one record in 2048-byte chunks. Example: ldb 424, lrd 50, row 1 and
            // length 575 give spos 524, tpos 474 and fpos 51, so only the final partial copy runs.
            long fpos = file.Length - (dbstr.ldb + dbstr.lrd * (nRowIndex + 1));

            long spos, tpos;
            spos = dbstr.ldb + dbstr.lrd * (nRowIndex + 1);
            tpos = dbstr.ldb + dbstr.lrd * nRowIndex;

            Byte[] Buf = new Byte[2048];

            // Copying runs from low to high offsets, and the target always lies one record below
            // the source.
            while (fpos > 2048)
            {
                file.Seek(spos, SeekOrigin.Begin);
                spos += 2048;
                file.Read(Buf, 0, 2048);
                file.Seek(tpos, SeekOrigin.Begin);
                file.Write(Buf, 0, 2048);
                tpos += 2048;

                fpos -= 2048;
            }

            if (fpos > 0)
            {
                file.Seek(spos, SeekOrigin.Begin);
                file.Read(Buf, 0, (int)fpos);
                file.Seek(tpos, SeekOrigin.Begin);
                file.Write(Buf, 0, (int)fpos);
            }

            // The cursor is left unchanged, so after deletions it may sit past the end, where
            // IsEOF reports true.
            dbstr.reCord--;
            Byte[] bytes = new Byte[4];
            bytes[0] = (Byte)((dbstr.reCord >> 0) & 0xFF);
            bytes[1] = (Byte)((dbstr.reCord >> 8) & 0xFF);
            bytes[2] = (Byte)((dbstr.reCord >> 16) & 0xFF);
            bytes[3] = (Byte)((dbstr.reCord >> 24) & 0xFF);
            file.Seek(4, SeekOrigin.Begin);
            file.Write(bytes, 0, 4);
            file.SetLength(flen);
        }

        public void DeleteAll()
        {
            // This length must be computed before reCord is reset, because it subtracts the whole
            // record area.
            long flen = file.Length - dbstr.lrd * dbstr.reCord;
            file.Seek(dbstr.ldb + dbstr.lrd * dbstr.reCord, SeekOrigin.Begin);
            long lcount = file.Length - (dbstr.ldb + dbstr.lrd * dbstr.reCord);
            Byte[] temp = new Byte[lcount];
            file.Read(temp, 0, (int)lcount);
            // The trailing bytes are moved to where the first record began.
            file.Seek(dbstr.ldb, SeekOrigin.Begin);
            file.Write(temp, 0, temp.Length);
            dbstr.reCord = 0;

            Byte[] bytes = new Byte[4];
            bytes[0] = (Byte)((dbstr.reCord >> 0) & 0xFF);
            bytes[1] = (Byte)((dbstr.reCord >> 8) & 0xFF);
            bytes[2] = (Byte)((dbstr.reCord >> 16) & 0xFF);
            bytes[3] = (Byte)((dbstr.reCord >> 24) & 0xFF);
            file.Seek(4, SeekOrigin.Begin);
            file.Write(bytes, 0, 4);
            file.SetLength(flen);
        }

        /// <summary>
        /// 从DBF文件中读取指定行和指定列的数据
        /// </summary>
        private bool ReadFieldValve(int row, int column, ref String sVal)
        {
            // Only upper bounds are checked: a row at or past reCord, or a column past fild_num,
            // returns false.
            if (row > dbstr.reCord - 1 || column > dbstr.fild_num - 1) return false;

            // Bytes past the field width stay zero, so ByteToString stops reading there.
            Byte[] sBytes = new Byte[256];

            file.Seek(dbstr.ldb + dbstr.lrd * row + dbf[column].addr, SeekOrigin.Begin);
            for (int i = 0; i < dbf[column].width; i++)
            {
                sBytes[i] = (Byte)file.ReadByte();
            }

            sVal = ByteToString(sBytes);

            return true;
        }

        /// <summary>
        /// 从DBF文件中修改指定行和指定列的数据
        /// </summary>
        private Boolean ModifyFieldValve(int row, int column, String sVal)
        {
            if (row > dbstr.reCord - 1 || column > dbstr.fild_num - 1) return false;

            file.Seek(dbstr.ldb + dbstr.lrd * row + dbf[column].addr, SeekOrigin.Begin);

            // The value is cut or zero-padded to exactly the field width, so neighbouring fields
            // in the record are not overwritten.
            Byte[] valByte = StringToByte(sVal, dbf[column].width);

            for (int i = 0; i < dbf[column].width; i++)
            {
                file.WriteByte(valByte[i]);
            }

            return true;
        }

        /// <summary>
        /// 读取DBF文件中的字段名
        /// </summary>
        private void ReadFieldName(int column, ref String sVal)
        {
            sVal = null;

            if (column > dbstr.fild_num - 1)
                return;

            sVal = ByteToString(dbf[column].name);
        }

        // 查找字段名
        private int FindFieldName(String sFieldName)
        {
            sFieldName = sFieldName.ToUpper();

            for (int i = 0; i < dbstr.fild_num; i++)
            {
                String sFiled = null;
                this.ReadFieldName(i, ref sFiled);

                if (sFiled != null)
                {
                    if (sFiled == sFieldName)
                    {
                        return i;
                    }
                }
            }

            return -1;
        }

        private Byte[] StringToByte(String sVal, int nLen)
        {
            // ByteToString decodes with the same Encoding.Default, so values round-trip. Example:
            // "AB" with width 5 gives 41 42 00 00 00, and a longer value keeps only its first nLen
            // bytes.
            Byte[] bytes = System.Text.Encoding.Default.GetBytes(sVal);

            int bytesLen = bytes.Length;

            Byte[] newBytes = new Byte[nLen];
            for (int i = 0; (i < nLen) && (i < bytesLen); i++)
                newBytes[i] = bytes[i];

            if (nLen > bytesLen)
            {
                for (int i = bytesLen; i < nLen; i++)
                    newBytes[i] = 0;
            }

            return newBytes;
        }

        private String ByteToString(Byte[] data)
        {
            String sData = System.Text.Encoding.Default.GetString(data);

            // The text ends at the first NUL and then has surrounding blanks trimmed, e.g. "  12
            // " followed by zeros yields "12".
            int nIndex = sData.IndexOf('\0');
            if (nIndex != -1)
            {
                sData = sData.Substring(0, nIndex);
            }

            sData = sData.Trim();

            return sData;
        }
    }
}
