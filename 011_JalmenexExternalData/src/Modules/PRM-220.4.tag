<?xml version="1.0" encoding="utf-8"?>
<DeviceDescription>
  <Name>PRM-220.4</Name>
  <Dev>prm-220.4</Dev>
  <CodePage>1251</CodePage>
  <LoaderDeviceVersion>12804</LoaderDeviceVersion>
  <ContainersVer2System />
  <OutputCount>16</OutputCount>
  <OutputDescriptions>
    <InOutDescription><Title>Q1</Title><PinType>BOOL</PinType><ModuleName>InputOutput</ModuleName><Company>Jalmenex-Moscow</Company></InOutDescription>
    <InOutDescription><Title>Q2</Title><PinType>BOOL</PinType><ModuleName>InputOutput</ModuleName><Company>Jalmenex-Moscow</Company></InOutDescription>
    <InOutDescription><Title>Q3</Title><PinType>BOOL</PinType><ModuleName>InputOutput</ModuleName><Company>Jalmenex-Moscow</Company></InOutDescription>
    <InOutDescription><Title>Q4</Title><PinType>BOOL</PinType><ModuleName>InputOutput</ModuleName><Company>Jalmenex-Moscow</Company></InOutDescription>
    <InOutDescription><Title>Q5</Title><PinType>BOOL</PinType><ModuleName>InputOutput</ModuleName><Company>Jalmenex-Moscow</Company></InOutDescription>
    <InOutDescription><Title>Q6</Title><PinType>BOOL</PinType><ModuleName>InputOutput</ModuleName><Company>Jalmenex-Moscow</Company></InOutDescription>
    <InOutDescription><Title>Q7</Title><PinType>BOOL</PinType><ModuleName>InputOutput</ModuleName><Company>Jalmenex-Moscow</Company></InOutDescription>
    <InOutDescription><Title>Q8</Title><PinType>BOOL</PinType><ModuleName>InputOutput</ModuleName><Company>Jalmenex-Moscow</Company></InOutDescription>
    <InOutDescription><Title>Q9</Title><PinType>BOOL</PinType><ModuleName>InputOutput</ModuleName><Company>Jalmenex-Moscow</Company></InOutDescription>
    <InOutDescription><Title>Q10</Title><PinType>BOOL</PinType><ModuleName>InputOutput</ModuleName><Company>Jalmenex-Moscow</Company></InOutDescription>
    <InOutDescription><Title>Q11</Title><PinType>BOOL</PinType><ModuleName>InputOutput</ModuleName><Company>Jalmenex-Moscow</Company></InOutDescription>
    <InOutDescription><Title>Q12</Title><PinType>BOOL</PinType><ModuleName>InputOutput</ModuleName><Company>Jalmenex-Moscow</Company></InOutDescription>
    <InOutDescription><Title>Q13</Title><PinType>BOOL</PinType><ModuleName>InputOutput</ModuleName><Company>Jalmenex-Moscow</Company></InOutDescription>
    <InOutDescription><Title>Q14</Title><PinType>BOOL</PinType><ModuleName>InputOutput</ModuleName><Company>Jalmenex-Moscow</Company></InOutDescription>
    <InOutDescription><Title>Q15</Title><PinType>BOOL</PinType><ModuleName>InputOutput</ModuleName><Company>Jalmenex-Moscow</Company></InOutDescription>
    <InOutDescription><Title>Q16</Title><PinType>BOOL</PinType><ModuleName>InputOutput</ModuleName><Company>Jalmenex-Moscow</Company></InOutDescription>
  </OutputDescriptions>
</DeviceDescription>
