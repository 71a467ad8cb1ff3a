using System;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Taldarix.SonoLab.APIClient {
    public class RequestResponse
    {
        private static readonly byte[] _endOfMessageBytes = new byte[] { END_OF_TRANSMISSION, END_OF_TRANSMISSION }; 

        private static readonly string _endOfMessageString = Encoding.UTF8.GetString(_endOfMessageBytes);

        private const int DEFAULT_BUFFER_SIZE = 10240;
        private const byte END_OF_TRANSMISSION = 0x04;
        
        private const int CHUNK_SIZE = 2048;
        
        private const int RECEIVE_RESPONSE_TIMEOUT = 15000;
        private const int SEND_REQUEST_TIMEOUT = 8000;

        private string _leftOverMessage = null;
        private readonly byte[] _buffer;

        public RequestResponse(int bufferSize = DEFAULT_BUFFER_SIZE)
        {
            _buffer = new byte[bufferSize];
        }

        public string SendRequestAndReceiveResponse(NetworkStream networkStream, string requestString)
        {
            // When we send a Request the Response from the server must be received within RECEIVE_RESPONSE_TIMEOUT
            // All the callers should be synced so the Request and Response should match up
            SendMessage(networkStream, requestString, SEND_REQUEST_TIMEOUT);
            ReceiveMessage(networkStream, RECEIVE_RESPONSE_TIMEOUT, out string responseString);

            return responseString;
        }

        public bool ReceiveMessage(NetworkStream networkStream, int timeout, out string messageString)
        {
            // If we receive multiple messages at once in the buffer it will return them
            // in a single message. RequestResponse will buffer the leftover, unused 
            // messages and return them upon the next call to ReceiveMessage
            if (!string.IsNullOrEmpty(_leftOverMessage))
            {
                messageString = HandleMultipleMessages(_leftOverMessage);
                Logger.Warn($"RequestResponse.ReceiveMessage - returning leftover message messageString={messageString}");
                return true;
            }
            // block and wait for the data to start arriving
            // read until we got the response, EOT will tell us when theres a message to process
            networkStream.ReadTimeout = timeout;
            int byteCount = ReadUntilEndOfMessage(networkStream, timeout);
            if (byteCount > 0)
            {
                messageString = HandleMultipleMessages(BufferToString(byteCount));
                return true;
            }
            else
            {
                messageString = null;
                return false;
            }
        }

        private string HandleMultipleMessages(string receivedString)
        {   
            // Handle getting multiple requests in the same read operation
            // If our message contains multiple messages then split it up and return the 
            // first message and save the rest for the next read
            string messageString;
            int endIdx = receivedString.IndexOf(_endOfMessageString, StringComparison.Ordinal);
            if (endIdx == -1)
            {
                // none or 1 messages read
                messageString = receivedString;
                _leftOverMessage = null;
            }
            else
            {
                // here we got multiple _endOfMessageBytes so some of the buffer is remaining; we need
                // to stash it and grab it next time instead of calling Read() again
                messageString = receivedString.Substring(0, endIdx);
                _leftOverMessage = receivedString.Substring(endIdx + _endOfMessageString.Length);
                Logger.Warn($"RequestResponse.HandleMultipleMessages received multiple messages messageString={messageString}, \n_leftOverMessage={_leftOverMessage}");
            }

            return messageString;
        }

        public void SendResponse(NetworkStream networkStream, string responseString, int timeout)
        {
            SendMessage(networkStream, responseString, timeout);
        }

        private void SendMessage(NetworkStream networkStream, string msg, int timeout)
        {
            if (msg == null) throw new Exception("Invalid msg: msg is null");
            if (string.IsNullOrEmpty(msg)) throw new Exception("Invalid msg: msg is empty");

            int bufferLength = StringToBuffer(msg);

            networkStream.WriteTimeout = timeout;
            networkStream.Write(_buffer, 0, bufferLength);
            networkStream.Flush();
        }
        private int StringToBuffer(string msg)
        {
            Array.Clear(_buffer, 0, _buffer.Length);
            int bytesSent = Encoding.UTF8.GetBytes(msg, 0, msg.Length, _buffer, 0);

            for (int i = 0; i < _endOfMessageBytes.Length; i++)
            {
                _buffer[bytesSent + i] = _endOfMessageBytes[i];
            }

            return bytesSent + _endOfMessageBytes.Length;
        }

        private string BufferToString(int byteCount)
        {
            return Encoding.UTF8.GetString(_buffer, 0, byteCount - _endOfMessageBytes.Length);
        }

        // Keep reading from the network stream until we get the EOT which indicates that we have the
        // full message from the server; may take multiple Read()s to get the full message
        // Returns the number of bytes read
        private int ReadUntilEndOfMessage(NetworkStream networkStream, int timeout)
        {
            int totalBytesRead = 0;
            int numPartsRead = 0;
            try
            {
                Array.Clear(_buffer, 0, _buffer.Length);
                bool readMoreDataFromServer = true;
                while (readMoreDataFromServer)
                {
                    int numberOfBytesRead = ReadBytes(networkStream, totalBytesRead);
                    if (numberOfBytesRead == 0)
                        return 0;

                    numPartsRead++;
                    totalBytesRead += numberOfBytesRead;

                    readMoreDataFromServer = !EndOfMessageReceived(totalBytesRead);
                    // sometimes the server is so much faster than the UI that the last EOL character gets read into the IO buffer
                    // and UI moves past here so quickly that by the time it does the read the data is already in it's buffer      
                    if (readMoreDataFromServer) {
                        Thread.Sleep(50);
                    }
                }
            }
            catch (IOException) when (totalBytesRead ==0)
            {
                // this happens in the scenario where we just have no stuff to read at all; 
                // sometime a specific call won't see additional info; in this case we shouldn't consume the
                // cpu with clock() - dunno if catching exception is best way to scenario but galileo never sends 
                // someone a hard disconnect otherwise
                return 0;
            }
            catch (Exception e)
            {
                throw new Exception($"RequestResponse.ReadUntilEndOfMessage totalBytesRead={totalBytesRead}, numPartsRead={numPartsRead}", e);
            }

            if (numPartsRead > 1)
            {
                Logger.Warn($"RequestResponse.ReadUntilEndOfMessage totalBytesRead={totalBytesRead}, numPartsRead={numPartsRead}");
            }

            return totalBytesRead;
        }

        private int ReadBytes(NetworkStream networkStream, int bufferOffset)
        {
            int bytesRead = 0;
            bool readMoreData = true;
            int numberOfReads = 0;
            string bytesReadString = "";
            // sometimes the server sends the big message over multiple network packets
            while (readMoreData)
            {
                numberOfReads++;
                int bytesToRead = Math.Min(CHUNK_SIZE, _buffer.Length - bufferOffset);
                if (bytesToRead <= 0)
                    throw new InvalidDataException($"RequestResponse.ReadBytes message exceeds buffer size of {_buffer.Length} bytes");
                int chunkOfBytesRead = networkStream.Read(_buffer, bufferOffset, bytesToRead);
                if (chunkOfBytesRead == 0) return 0;

                bytesReadString = $"{bytesReadString}{chunkOfBytesRead}, ";
                bytesRead += chunkOfBytesRead;
                bufferOffset += chunkOfBytesRead;
                // changed back to while(networkStream.DataAvailable) from if(networkStream.DataAvailable) because of UI hanging when waiting on ResponseReady
                // this condition must be back-tested with all data exchanges to ensure none freeze the UI
                readMoreData = networkStream.DataAvailable;
            }
            if (numberOfReads > 1)
            {   
                Trace.WriteLine($"RequestResponse.ReadBytes numberOfReads={numberOfReads}, bytesReadString={bytesReadString}");
                Logger.Warn($"RequestResponse.ReadBytes numberOfReads={numberOfReads}, bytesReadString={bytesReadString}");
            }

            return bytesRead;
        }

        private bool EndOfMessageReceived(int byteCount)
        {
            if (byteCount >= _endOfMessageBytes.Length)
            {
                for (int i = 0; i < _endOfMessageBytes.Length; i++)
                {
                    if (_endOfMessageBytes[_endOfMessageBytes.Length - i - 1] != _buffer[byteCount - i - 1]) return false;
                }
                return true;
            }

            return false;
        }
    }
}
