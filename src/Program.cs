/*
 * Command-line tool that either turns text into a QR code image file or reads a QR code from an
 * image file and saves the decoded text. Main first gathers key=value arguments into string
 * settings that start from defaults, then branches on the type setting. For encoding it copies
 * those settings onto a QRCodeEncoder, encodes the data and picks the image format from the output
 * file's extension. For decoding it loads the output path as a bitmap and writes the text to
 * Result.dec in the folder returned by ApplicationPath. A missing output path, missing data or
 * unknown type prints the usage line instead.
 */
using System;
using System.Drawing.Imaging;
using System.IO;

using System.Reflection;

using ThoughtWorks.QRCode.Codec;

using ThoughtWorks.QRCode.Codec.Data;

using ThoughtWorks.QRCode.Codec.Reader;

using ThoughtWorks.QRCode.ExceptionHandler;

namespace QRCode
{
    class Program
    {
        /// <summary>
        /// Returns the folder holding the entry assembly, which is the executable that was started;
        /// the decode branch writes its result file there.
        /// </summary>
        static string ApplicationPath()
        {
            return Path.GetDirectoryName(Assembly.GetEntryAssembly().Location);
        }
        static void Main(string[] args)
        {

            Console.WriteLine("QR Code Encoder and Decoder v1.0" +
                "\nCreated by Jane Doe");

                // Settings left unset by the arguments keep these defaults: byte encoding, version
                // 7, level M and scale 4. Type, data and output start empty, and their values
                // decide which branch runs.
                string type = "";
                string data = "";
                string encoding = "byte";
                string version = "7";
                string correctLevel = "M";
                string size = "4";
                string output = "";
                string dotType = "";
                string strAppLocation = "";

                strAppLocation = ApplicationPath();

                for (int i = 0; i < args.Length; i ++ )
                {
                    // A split limit of 2 keeps any later '=' inside the value, so data=a=b gives
                    // key "data" and value "a=b".
                    string[] vArguments = args[i].Split(new char[] { '=' }, 2);
                    // An argument with no '=' carries no value, so it is skipped.
                    if (vArguments.Length < 2)
                    {
                        continue;
                    }
                    
                    // Keys are matched without regard to case, and unknown keys are ignored. If a
                    // key is repeated, each occurrence overwrites the last, so the final one wins.
                    if (vArguments[0].ToLower() == "type")
                    {
                        type = vArguments[1].ToLower();
                    }
                    if (vArguments[0].ToLower() == "data")
                    {
                        // Data keeps its original case because it is the exact content that gets
                        // encoded.
                        data = vArguments[1];
                    }

                    if (vArguments[0].ToLower() == "encoding")
                    {
                        encoding = vArguments[1].ToLower();
                    }
                    if (vArguments[0].ToLower() == "version")
                    {
                        version = vArguments[1].ToLower();
                    }
                    if (vArguments[0].ToLower() == "correctionlevel")
                    {
                        // The value is uppercased so that a lowercase letter such as m still
                        // matches the checks against L, M, Q and H.
                        correctLevel = vArguments[1].ToUpper();
                    }

                    if (vArguments[0].ToLower() == "size")
                    {
                        size = vArguments[1].ToLower();
                    }

                    if (vArguments[0].ToLower() == "output")
                    {
                        output = vArguments[1];
                    }
                }
                if (output != "")
                {
                    // The extension is the text after the last dot, so output=c:\out.PNG gives the
                    // parts "c:\out" and "PNG", and dotType becomes "png". A path with no dot
                    // yields the whole path.
                    string[] outputParts = output.Split('.');
                    dotType = outputParts[outputParts.Length - 1].ToLower();

                    // Both modes need output: encoding writes the image to that path and decoding
                    // reads the image from it.
                    if (type == "encode")
                    {
                        if (data == "")
                        {
                            Console.WriteLine("Usage: QRCode.exe type=encode data=Doe encoding=byte version=7 correctionlevel=M size=4 output=c:\\jane.jpg");
                        }
                        else
                        {
                            QRCodeEncoder qrCodeEncoder = new QRCodeEncoder();
                            // An encoding name other than byte, alphanumeric or numeric leaves the
                            // encoder's own mode in place.
                            if (encoding == "byte")
                            {
                                qrCodeEncoder.QRCodeEncodeMode = QRCodeEncoder.ENCODE_MODE.BYTE;
                            }
                            else
                            {
                                if (encoding == "alphanumeric")
                                {
                                    qrCodeEncoder.QRCodeEncodeMode = QRCodeEncoder.ENCODE_MODE.ALPHA_NUMERIC;
                                }
                                else
                                {
                                    if (encoding == "numeric")
                                    {
                                        qrCodeEncoder.QRCodeEncodeMode = QRCodeEncoder.ENCODE_MODE.NUMERIC;
                                    }
                                }

                            }
                            try
                            {
                                // Convert.ToInt16 throws on text that is not a number or that
                                // falls outside the Int16 range, such as size=abc or size=40000.
                                // Main then ends after printing the message.
                                qrCodeEncoder.QRCodeScale = Convert.ToInt16(size);
                            }
                            catch (Exception ex)
                            {
                                Console.WriteLine("Invalid size!");
                                return;
                            }
                            // A bad version only prints a message, and encoding goes on with the
                            // encoder's current version.
                            try
                            {
                                qrCodeEncoder.QRCodeVersion = Convert.ToInt16(version);
                            }
                            catch (Exception ex)
                            {
                                Console.WriteLine("Invalid version !");
                            }

                           

                            // A letter other than L, M, Q or H leaves the encoder's error
                            // correction level unchanged.
                            if (correctLevel == "L")
                                qrCodeEncoder.QRCodeErrorCorrect = QRCodeEncoder.ERROR_CORRECTION.L;
                            else
                            {
                                if (correctLevel == "M")
                                    qrCodeEncoder.QRCodeErrorCorrect = QRCodeEncoder.ERROR_CORRECTION.M;
                                else
                                {
                                    if (correctLevel == "Q")
                                       qrCodeEncoder.QRCodeErrorCorrect = QRCodeEncoder.ERROR_CORRECTION.Q;
                                    else
                                    {
                                        if (correctLevel == "H")
                                            qrCodeEncoder.QRCodeErrorCorrect = QRCodeEncoder.ERROR_CORRECTION.H;

                                    }
                                }
                            }

                            System.Drawing.Image image = qrCodeEncoder.Encode(data);


                            // The format follows the lowercased extension. Any extension other
                            // than jpg, bmp, gif or png writes no file.
                            if (dotType == "jpg")
                            {
                                image.Save(output, System.Drawing.Imaging.ImageFormat.Jpeg);
                            }
                            else
                            {
                                if (dotType == "bmp")
                                {
                                    image.Save(output, System.Drawing.Imaging.ImageFormat.Bmp);
                                }
                                else
                                {
                                    if (dotType == "gif")
                                    {
                                        image.Save(output, System.Drawing.Imaging.ImageFormat.Gif);
                                    }
                                    else
                                    {
                                        if (dotType == "png")
                                        {
                                            image.Save(output, System.Drawing.Imaging.ImageFormat.Png);

                                        }
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        if (type == "decode")
                        {
                            try
                            {
                                QRCodeDecoder decoder = new QRCodeDecoder();
                                // Here output names the image to read. Any failure is caught and
                                // only its message is printed, whether the file is missing, cannot
                                // be loaded as a bitmap, or cannot be decoded.
                                String decodedString = decoder.decode(new QRCodeBitmapImage(new System.Drawing.Bitmap(output)));
                                // Passing false overwrites any earlier Result.dec. The path is the
                                // application folder joined to the file name with a backslash.
                                System.IO.StreamWriter sw = new StreamWriter(strAppLocation+ "\\Result.dec",false);

                                sw.Write(decodedString);

                                sw.Close();
                            }
                            catch (Exception ex)
                            {
                                Console.WriteLine(ex.Message);
                            }
                        }
                        else
                        {
                            // Reached when output is set but type is neither encode nor decode.
                            Console.WriteLine("Usage: QRCode.exe type=encode data=Doe encoding=byte version=7 correctionlevel=M size=4 output=c:\\jane.jpg");
                        }
                    }
                }
                else
                {
                    Console.WriteLine("Usage: QRCode.exe type=encode data=Doe encoding=byte version=7 correctionlevel=M size=4 output=c:\\jane.jpg");
                }
        }
    }
}
